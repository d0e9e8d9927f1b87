/*
 * Checks the screens that make new orders from an order already on the device, and the list of an
 * order's linked quotes. Each test fetches the order onto the device, opens a view model with its
 * id and sets fields the way a user would. It records the routes raised through NavigationEvent,
 * and after FlushedAsync reads the created order back through WorkOrderProxy. The new order's id
 * comes from the route parameter of the navigation raised after Create.
 */
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.FollowUp;
using Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// A follow-up order and a linked quote made from an order on the device, and the order's linked quotes.
[Collection("App")]
public class FollowUpTests
{
    [Fact]
    public async Task FollowUpOrderWithTheTickedItemsAndAScheduleReachesTheServer()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<OrderCreateFollowUpViewModel>(order);
        NavigationArgs opened = null;
        screen.NavigationEvent += (_, e) => opened = e;
        // Create cannot run on a fresh screen before any of the choices below are made.
        Assert.False(screen.CreateCommand.CanExecute(null));

        // Including all items ticks every row, and unticking the first leaves Count - 1 selected;
        // for example, four rows give "3 selected".
        screen.IncludeAllItems = true;
        screen.ItemsCollection[0].IsSelected = false;
        Assert.Equal($"{screen.ItemsCollection.Count - 1} selected", screen.IncludedSelectedItemsCountTitle);
        screen.Request = "Replace the contactor";
        // The schedule starts tomorrow at 9:00 local time. The server stores it in UTC, which the
        // last assertion compares.
        await screen.AddScheduleDateCommand.ExecuteAsync(DateTime.Today.AddDays(1).AddHours(9));
        await screen.CreateCommand.ExecuteAsync(null);

        Assert.Equal(NavigationRoutes.OrderFollowUpSummary, opened.NavigationRoute);
        // The follow-up route carries the new order's id. Locally, the new order already refers
        // back to the source order's number 10231, before anything is flushed.
        var id = ((OrderNavigationParameter)opened.Param).OrderId;
        Assert.Equal("10231", (await Resolve<IWorkOrderManager>().GetWorkOrderAsync(id)).RefOrder);
        await FlushedAsync();
        var created = Assert.Single((await Resolve<WorkOrderProxy>().GetWorkOrderDetailAsync([id])).Data);
        Assert.Equal(("Replace the contactor", "10231", "Open", "Heating & cooling"),
            (created.Header.Request, created.Header.RefOrder, created.Header.Status, created.Header.DeptDesc));
        // The created order's item lines are the screen's rows after the first, in the same order,
        // which matches the single row unticked above.
        Assert.Equal(screen.ItemsCollection.Skip(1).Select(i => i.ItemNumber), created.Details.Select(d => d.ItemNo));
        // Exactly one schedule was sent, and its start is the local time chosen above converted to
        // UTC.
        Assert.Equal(DateTime.Today.AddDays(1).AddHours(9).ToUniversalTime(), Assert.Single(created.Schedules).StartTime);
    }

    [Fact]
    public async Task LinkedQuotesListsTheOrdersQuotesAndOpensThem()
    {
        var order = await OrderOnDeviceAsync("o1");
        // Putting q1 on the device lets the linked-quotes list show it and open it.
        await OrderOnDeviceAsync("q1");
        using var screen = await Open<OrderLinkedQuotesViewModel>(order);
        var routes = new List<NavigationArgs>();
        screen.NavigationEvent += (_, e) => routes.Add(e);

        var quote = screen.ItemsCollection.Single(q => q.ItemId == "5011");
        Assert.Equal(("Quote Open", "Installation"), (quote.Status, quote.WorkTypeDesc));
        await screen.ItemSelectedCommand.ExecuteAsync(quote);
        // AddQuoteCommand runs synchronously, unlike the async ItemSelectedCommand above, so both
        // navigations are recorded by the time of the check.
        screen.AddQuoteCommand.Execute(null);

        // Both routes were recorded in order. The quote opens in the order summary flagged as a
        // linked quote with its own id. Add quote passes the source order's id itself, not wrapped
        // in a navigation parameter.
        Assert.Equal([NavigationRoutes.OrderSummary, NavigationRoutes.OrderCreateQuote], routes.Select(r => r.NavigationRoute));
        Assert.True(((OrderNavigationParameter)routes[0].Param).IsLinkedQuote);
        Assert.Equal(Seeded("q1"), ((OrderNavigationParameter)routes[0].Param).OrderId);
        Assert.Equal(order, routes[1].Param);
    }

    [Fact]
    public async Task LinkedQuoteIsCreatedShownInTheListAndReachesTheServer()
    {
        var order = await OrderOnDeviceAsync("o2");
        // The list is opened first so that it is live when the quote is created, and its header
        // count can be watched change.
        using var list = await Open<OrderLinkedQuotesViewModel>(order);
        var screen = await Open<OrderCreateQuoteViewModel>(order);
        NavigationArgs opened = null;
        screen.NavigationEvent += (_, e) => opened = e;

        screen.Request = "Quote a new make-up air unit";
        // Copying systems carries the order's system onto the quote, so the server copy holds sy3
        // as its only system.
        screen.CopySystemsFromOrder = true;
        await screen.CreateCommand.ExecuteAsync(null);

        Assert.Equal(NavigationRoutes.OrderNewQuote, opened.NavigationRoute);
        var id = ((OrderNavigationParameter)opened.Param).OrderId;
        // The list updates asynchronously, so the test polls until its header counts one linked
        // quote.
        await Until(() => list.HeaderText == "Linked quotes (1)");
        await FlushedAsync();
        var created = Assert.Single((await Resolve<WorkOrderProxy>().GetWorkOrderDetailAsync([id])).Data);
        // The quote's type is QUO, it refers back to the source order's number, and it starts in
        // the Quote Open status.
        Assert.Equal(("QUO", "10232", "Quote Open"), (created.Header.Type, created.Header.RefOrder, created.Header.Status));
        Assert.Equal(Seeded("sy3"), Assert.Single(created.Systems).Id);
    }
}
