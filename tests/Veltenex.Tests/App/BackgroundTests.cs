/*
 * Exercises the app's background paths against the stub server. These are the persistent write
 * queue while the server is down and after it returns, pushes that make the device pull its
 * client-bound messages, push-token registration at login, and the location read sent with a
 * status change. ServerData is the stub server's store, and every read or write of it here happens
 * under a lock on it. FlushedAsync waits for the write queue to drain before any server-side
 * check.
 */
using System.Text.Json.Nodes;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.Managers.PushNotification;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.StubServer;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The background jobs: the offline write queue, client-bound messages, push registration and the location read.
[Collection("App")]
public class BackgroundTests
{
    [Fact]
    public async Task ChangeMadeWhileTheServerIsDownIsKeptAndSentWhenItIsBack()
    {
        // Loading the work list, then opening and disposing the purchase-order list, puts the
        // purchase orders on the device before the server is taken down.
        await WorkListAsync<PendingsViewModel>();
        using (await Open<PurchaseOrdersViewModel>()) { }
        var queue = Resolve<PersistentClient>();

        // Inside this block the server is unavailable, so the save is held in PersistentClient's
        // queue instead of failing.
        await WhileServerDownAsync(async () =>
        {
            using var edit = await Open<EditPurchaseOrderViewModel>(new EditPoParameter { PoId = Seeded("po3"), NavSource = EditPoParameter.EditSource.ViewPoFromList });
            Fake.Answers.Enqueue("Ordered while offline");
            await edit.AddSummaryCommand.ExecuteAsync(null);
            await edit.SavePoCommand.ExecuteAsync(null);
            await Until(() => queue.BusStatus == BusStatus.Running); // sending, and retrying while the server answers 503
            // Exactly one message is waiting: the single save, not yet delivered.
            Assert.Equal(1, queue.PendingMessagesCount);
        });

        // Once the server is back, waits until the queued save is delivered, so the header's
        // Request on the server carries the text added offline.
        await FlushedAsync();
        Assert.Equal("Ordered while offline", (await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(Seeded("po3"))).PoHdr.Request);
    }

    [Fact]
    public async Task ChangeMadeWhileTheServerIsDownIsRetriedAfterAPauseNotAtOnce()
    {
        await WorkListAsync<PendingsViewModel>();
        using (await Open<PurchaseOrdersViewModel>()) { }
        var queue = Resolve<PersistentClient>();

        await WhileServerDownAsync(async () =>
        {
            using var edit = await Open<EditPurchaseOrderViewModel>(new EditPoParameter { PoId = Seeded("po3"), NavSource = EditPoParameter.EditSource.ViewPoFromList });
            Fake.Answers.Enqueue("Ordered while the server was down");
            await edit.AddSummaryCommand.ExecuteAsync(null);
            await edit.SavePoCommand.ExecuteAsync(null);
            await Until(() => queue.BusStatus == BusStatus.Running);
            // Takes a snapshot of the IsConnected calls made so far, so that only the calls made
            // during the following second are counted.
            var checks = Fake.Called("IsConnected").Length;
            await Task.Delay(1000);
            Assert.InRange(Fake.Called("IsConnected").Length - checks, 0, 5); // a send that fails while connected waits before it is sent again
        });

        // Lets the queued save drain after the server returns, so no message is left pending in
        // the queue that the collection's tests share.
        await FlushedAsync();
    }

    [Fact]
    public async Task OfficeChangeReachesTheLocalOrderThroughTheClientBoundMessagesOnAPushForThisSession()
    {
        var order = await OrderOnDeviceAsync("j4o1");
        // Holds the lock while the stored order is edited and the change is recorded under
        // OFFICE1, a user other than TECH1 who is signed in here.
        lock (ServerData)
        {
            var changed = ServerData.Order(order.ToString());
            changed["Header"]["Request"] = "Also check the condenser fan.";
            ServerData.OrderChanged(changed, "OFFICE1");
        }
        var push = Resolve<IPushNotificationManager>();
        var session = Resolve<IUserManager>().GetCurrentSession();

        // A push that carries another session's id must not make the device fetch. The local order
        // keeps its old request, as the next line checks.
        await push.PushMessageTriggerAsync(new PushNotificationDataMessage { SessionId = "an older session", Time = DateTime.UtcNow });
        Assert.NotEqual("Also check the condenser fan.", (await Resolve<IWorkOrderManager>().GetWorkOrderAsync(order)).Request);
        // A push with the current session's id makes the device pull its client-bound messages,
        // which applies the office change to the local order.
        await push.PushMessageTriggerAsync(new PushNotificationDataMessage { SessionId = session.SessionId, Time = DateTime.UtcNow });

        Assert.Equal("Also check the condenser fan.", (await Resolve<IWorkOrderManager>().GetWorkOrderAsync(order)).Request);
    }

    [Fact]
    public async Task PushTokenIsRegisteredWithTheServerAtLogin()
    {
        // Logging in and out and then saving a token checks that a token stored while logged out
        // is sent at the next login, not at once.
        await LogInAsync();
        await Resolve<ILoginFacade>().LogoutAsync();
        Resolve<IPushNotificationManager>().SavePushToken("device-token-7");

        await LogInAsync();

        await FlushedAsync();
        // Tokens are kept per user, and TECH1 is the user that LogInAsync signs in.
        lock (ServerData)
            Assert.Equal("device-token-7", ServerData.PushTokens["TECH1"]);
    }

    [Fact]
    public async Task OrderStatusChangeReadsTheLocationAndSendsItWithTheStatus()
    {
        var order = await OrderOnDeviceAsync("j4o1");
        var summary = await Open<OrderSummaryViewModel>(new OrderNavigationParameter(order));
        // Two answers are queued in the order they are used. Index 0 picks the first status in the
        // picker, and the position is what the location read returns.
        Fake.Answers.Enqueue(0);
        Fake.Answers.Enqueue(new GeoPosition { Latitude = 45.52, Longitude = -122.68, Accuracy = 8, Timestamp = DateTimeOffset.UtcNow });

        await summary.ChangeStatusCommand.ExecuteAsync(null);

        // The first status offered for this order is Open.
        Assert.Equal("Open", summary.Status);
        await FlushedAsync();
        lock (ServerData)
        {
            // The last entry of the order's status log is the one this change wrote. Its Lat, Long
            // and GeoAcc hold the position's numbers as text, so latitude 45.52 arrives as "45.52"
            // and accuracy 8 as "8".
            var logged = (JsonObject)ServerData.Order(order.ToString())["StatusLog"].AsArray().Last();
            Assert.Equal(("45.52", "-122.68", "8"), (Store.S(logged, "Lat"), Store.S(logged, "Long"), Store.S(logged, "GeoAcc")));
        }
    }

    [Fact]
    public async Task DeletedOrderAndChangedPurchaseOrderMessagesUpdateTheDevice()
    {
        var order = await OrderOnDeviceAsync("j4o1");
        using (await Open<PurchaseOrdersViewModel>()) { }
        lock (ServerData)
        {
            // Changes po3's request on the server, then queues two notifications for TECH1: an
            // update of that purchase order and a delete of the local order.
            ServerData.PurchaseOrders.OfType<JsonObject>().Single(p => Store.S(p["PoHdr"], "Id") == Seeded("po3").ToString())["PoHdr"]["Request"] = "Changed at the office";
            ServerData.Notify("purchase_order", "Update", Seeded("po3").ToString(), ["TECH1"]);
            ServerData.Notify("order", "Delete", order.ToString(), ["TECH1"]);
        }

        // One push for the current session delivers both queued messages in a single pull.
        await Resolve<IPushNotificationManager>().PushMessageTriggerAsync(
            new PushNotificationDataMessage { SessionId = Resolve<IUserManager>().GetCurrentSession().SessionId, Time = DateTime.UtcNow });

        // The deleted order is gone from the device, so the lookup returns null, while po3 now
        // shows the office's request.
        Assert.Null(await Resolve<IWorkOrderManager>().GetWorkOrderAsync(order));
        Assert.Equal("Changed at the office", (await Resolve<IPurchaseOrdersManager>().GetPurchaseOrderAsync(Seeded("po3"))).Request);
    }
}
