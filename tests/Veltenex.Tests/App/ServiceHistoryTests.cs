/*
 * Exercises the service history screens through their view models. HistoryOfOrderAsync logs in,
 * waits for the home screen to prefetch the customer's history, then opens the list from an order
 * summary's kebab menu, and every test starts from that list. Filters are set on a separate
 * filters screen whose apply command updates the list that opened it, so tests wait with Until for
 * the list to change. Rows reduces each record to its number and status for comparison.
 */
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// A customer's service history from the order's kebab menu, filtered, and a past order opened read-only.
[Collection("App")]
public class ServiceHistoryTests
{
    /// <summary>
    /// OfType keeps only record rows, so any other kind of item in the list stays out of the
    /// comparison.
    /// </summary>
    private static string[] Rows(ServiceHistoryListViewModel list)
        => list.ItemsCollection.OfType<ServiceHistoryRecordItemViewModel>().Select(r => $"{r.OrderNumber} {r.Status}").ToArray();

    // The home screen prefetches the history of the day's customers; the order's kebab menu opens it.
    private static async Task<ServiceHistoryListViewModel> HistoryOfOrderAsync(string tag)
    {
        await LogInAsync();
        var pendings = await Open<PendingsViewModel>();
        using (await Open<HomeViewModel>())
            await Until(() => Resolve<IServiceHistoryManager>().HasRecordsForClient(Seeded("c1")));
        using var summary = await Open<OrderSummaryViewModel>(new OrderNavigationParameter(Seeded(tag)));
        // Queued before the kebab menu asks, choosing its service history entry.
        Fake.Answers.Enqueue(OrderDetailsActionType.ServiceHistory);
        var opened = await NavigatedAsync(summary, () => summary.ShowKebabMenuCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.ServiceHistoryList, opened.NavigationRoute);
        // The caller owns and disposes the returned list.
        return await Open<ServiceHistoryListViewModel>(opened.Param);
    }

    [Fact]
    public async Task KebabMenuOpensTheCustomersPrefetchedServiceHistory()
    {
        using var list = await HistoryOfOrderAsync("o1");

        // Newest first; orders that other tests create for this customer come on top.
        string[] seeded = ["Quote #5011 Quote Open", "Order #10231 Dispatched", "Order #10228 Completed", "Order #10237 Dispatched",
            "Order #9870 Completed", "Order #9702 Completed"];
        // Only the last six rows are compared, as records that other tests add sort above them.
        Assert.Equal(seeded, Rows(list)[^6..]);
        // Without a filter the counter reports every record out of all of them.
        Assert.Equal($"Showing {Rows(list).Length} of {Rows(list).Length} records", list.RecordsCounter);
        Assert.False(list.HasFilter);
    }

    [Fact]
    public async Task DepartmentAndSameSystemsFilterAsksTheServerAndShowsItsRecords()
    {
        using var list = await HistoryOfOrderAsync("o1");
        var opened = await NavigatedAsync(list, () => list.OpenFiltersCommand.Execute(null));
        using var filters = await Open<ServiceHistoryFiltersViewModel>(opened.Param);
        opened = await NavigatedAsync(filters, () => filters.SelectDepartmentCommand.Execute(null));
        Assert.Equal(NavigationRoutes.ServiceHistoryFilterOptions, opened.NavigationRoute);
        using var options = await Open<FilterOptionsListViewModel>(opened.Param);
        // The first option stands for no department filter; the test then picks index 1.
        Assert.Equal(["All departments", "Heating & cooling", "Plumbing"], options.ItemsCollection.Select(o => o.Text));

        await options.ItemSelectedCommand.ExecuteAsync(options.ItemsCollection[1]);
        // Choosing an option updates the filters screen before Apply, so Department already reads
        // the chosen name.
        filters.ToggleServicingSameSystemsCommand.Execute(null);
        Assert.Equal("Heating & cooling", filters.Department);
        filters.ApplyFiltersCommand.Execute(null);

        // The filtered records come from the server, so the test waits until the list reports its
        // filter and three records.
        await Until(() => list.HasFilter && list.RecordsCounter == "Showing 3 of 3 records");
        Assert.Equal(["Quote #5011 Quote Open", "Order #10237 Dispatched", "Order #9870 Completed"], Rows(list));
    }

    [Fact]
    public async Task ToDateBeforeTheFromDateShowsThatWholeDay()
    {
        using var list = await HistoryOfOrderAsync("o1");
        var opened = await NavigatedAsync(list, () => list.OpenFiltersCommand.Execute(null));
        using var filters = await Open<ServiceHistoryFiltersViewModel>(opened.Param);
        // Each date picker takes the next queued date: the from date is ten days ago and the to
        // date 46 days ago, earlier than the from date.
        Fake.Answers.Enqueue(DateTime.Today.AddDays(-10));
        // The commands are cast to IAsyncRelayCommand so that they can be awaited.
        await ((IAsyncRelayCommand)filters.PickFromDateCommand).ExecuteAsync(null);
        Fake.Answers.Enqueue(DateTime.Today.AddDays(-46));
        await ((IAsyncRelayCommand)filters.PickToDateCommand).ExecuteAsync(null);
        filters.ApplyFiltersCommand.Execute(null);

        // The list pattern requires exactly one row, the record the swapped dates leave.
        await Until(() => list.HasFilter && Rows(list) is ["Order #9870 Completed"]);
    }

    [Fact]
    public async Task PastOrderOpensReadOnlyFromTheServer()
    {
        using var list = await HistoryOfOrderAsync("o1");
        // A completed order from the seeded history.
        var record = list.ItemsCollection.OfType<ServiceHistoryRecordItemViewModel>().Single(r => r.OrderNumber == "Order #9702");

        var opened = await NavigatedAsync(list, () => list.ItemSelectedCommand.ExecuteAsync(record));
        // A history record opens the historical summary route, not the normal order route.
        Assert.Equal(NavigationRoutes.OrderHistoricalViewSummary, opened.NavigationRoute);
        using var summary = await Open<OrderSummaryViewModel>(opened.Param);

        Assert.Equal(("9702", "Completed", "Replace a leaking valve in the boiler room."), (summary.Title, summary.Status, summary.Request));
        // In read-only mode changes such as adding a schedule date are refused.
        Assert.True(summary.IsReadOnlyAccessMode);
        Assert.False(summary.AddScheduleDateCommand.CanExecute(DateTime.Now));
    }

    [Fact]
    public async Task FilterTheServerCannotAnswerShowsTheErrorAndKeepsTheUnfilteredList()
    {
        using var list = await HistoryOfOrderAsync("o1");
        // The unfiltered rows are kept to compare with after the failure.
        var rows = Rows(list);
        var opened = await NavigatedAsync(list, () => list.OpenFiltersCommand.Execute(null));
        using var filters = await Open<ServiceHistoryFiltersViewModel>(opened.Param);
        // A filter is set, so applying it has something to ask the server for.
        filters.ToggleAssignedToMeCommand.Execute(null);
        Fake.ClearCalls();

        // The server is down only inside this block, so the wait for the error stays inside it and
        // the request fails before the server comes back.
        await WhileServerDownAsync(async () =>
        {
            filters.ApplyFiltersCommand.Execute(null);
            await Until(() => Fake.Called("SetInAppNotificationError").Any());
        });

        Assert.Equal("Filtering took too long. Please try again.", Fake.Called("SetInAppNotificationError").Single()[0]);
        // After the failure the list keeps no filter and the same rows as before.
        Assert.False(list.HasFilter);
        Assert.Equal(rows, Rows(list));
    }
}
