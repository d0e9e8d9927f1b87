/*
 * Checks that the app's TinyIoC container resolves every registered type with all its [Inject]
 * properties filled. It also checks that the work order manager stores an order and reads it back,
 * both by id and by the day it is scheduled. Both tests use TinyIoCContainer.Current as they find
 * it and register nothing themselves.
 */
using System.Collections;
using System.Reflection;
using TinyIoC;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Utils;
using Xunit;

namespace Veltenex.Tests.App;

[Collection("App")]
public class ManagersTests
{
    private static T Resolve<T>() where T : class => TinyIoCContainer.Current.Resolve<T>();

    [Fact]
    public void EveryRegisteredServiceResolvesWithItsInjections()
    {
        // The container keeps its registrations in a private field, so reflection reads it;
        // casting to the non-generic IDictionary lets its Keys be walked without knowing their
        // generic type.
        var registered = (IDictionary)typeof(TinyIoCContainer).GetField("_registrations", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(TinyIoCContainer.Current);
        var failures = new List<string>();
        // ToArray takes a snapshot of the keys, so the loop keeps working even if resolving
        // changes the dictionary.
        foreach (Type type in registered.Keys.Cast<Type>().ToArray())
        {
            // Resolve<T> is built with MakeGenericMethod because each type is known only at run
            // time.
            var service = typeof(TinyIoCContainer).GetMethod(nameof(TinyIoCContainer.Resolve)).MakeGenericMethod(type)
                .Invoke(TinyIoCContainer.Current, []);
            // Any [Inject] property that is still null after resolution counts as a failed
            // injection; static properties are read with a null target.
            var empty = service.GetType().GetProperties()
                .Where(p => p.IsDefined(typeof(InjectAttribute)) && p.GetValue(p.GetMethod.IsStatic ? null : service) == null)
                .Select(p => p.Name);
            failures.AddRange(empty.Select(p => $"{type.Name}.{p}"));
        }
        // Failures are collected as Type.Property and asserted once, so one run lists all of them.
        Assert.Empty(failures);
    }

    [Fact]
    public async Task WorkOrderIsStoredAndReadBackWithItsItemsOnItsScheduledDay()
    {
        var manager = Resolve<IWorkOrderManager>();
        // The schedule stores this local 10:00 as UTC, and the day query below must map it back to
        // the same local day.
        var day = new DateTime(2030, 5, 6, 10, 0, 0, DateTimeKind.Local);
        var order = new WorkOrder
        {
            Id = Guid.NewGuid(),
            OrderNo = "W100",
            Type = Constants.OrderType.Order,
            Details = [new Detail { Id = Guid.NewGuid(), ItemNo = "PUMP", QtyOrd = 2, Price = 10m, Extended = 20m }],
            Schedules = [new Schedule { Id = Guid.NewGuid(), StartTime = day.ToUniversalTime(), EmployeeId = "EMP1", Duration = 1 }]
        };

        await manager.UpsertWorkOrdersAsync([order]);

        var stored = await manager.GetWorkOrderAsync(order.Id);
        Assert.Equal("PUMP", Assert.Single(stored.Details).ItemNo);
        Assert.Contains(await manager.GetWorkOrdersByDateAsync(DateTimeRange.Create(day)), o => o.Id == order.Id);
        // The next day's range must not include the order, so the lookup is limited to the
        // scheduled day.
        Assert.DoesNotContain(await manager.GetWorkOrdersByDateAsync(DateTimeRange.Create(day.AddDays(1))), o => o.Id == order.Id);
    }
}
