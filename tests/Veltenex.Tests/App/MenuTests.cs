/*
 * Exercises the side menu and what it leads to: the settings screen that switches the home layout,
 * the About dialog, the hidden gesture that sends diagnostic logs, and logout. Each test reaches a
 * logged-in state through the fixture and opens screens through the container. It then checks
 * results in three places: routes raised by screen models, calls recorded by the fake dialog and
 * toast service, and the server's data read under a lock. The logout test takes the server down,
 * so an edit is queued and must survive the wipe.
 */
using Mobile.Core.SAL;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.ViewModels.Settings;
using Veltenex.StubServer;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The home layout chosen in the settings, the About information, diagnostic logs sent to support and log out.
[Collection("App")]
public class MenuTests
{
    [Fact]
    public async Task HomeLayoutChosenInTheSettingsIsKeptAndTheHomeScreenFollows()
    {
        await WorkListAsync<PendingsViewModel>();
        // The home screen stays open while the layout is changed, so it can be checked for
        // following the preference.
        using var home = await Open<HomeViewModel>();
        var menu = await Open<MenuViewModel>();
        Assert.Equal(NavigationRoutes.Settings, (await NavigatedAsync(menu, () => menu.SettingsCommand.Execute(null))).NavigationRoute);
        using var settings = await Open<SettingsViewModel>();
        // Separate is the layout the settings show before the toggle.
        Assert.Equal("Separate", settings.ItemsCollection.Single().ActiveOption);
        var opened = await NavigatedAsync(settings, () => settings.ItemSelectedCommand.ExecuteAsync(settings.ItemsCollection[0]));
        Assert.Equal(NavigationRoutes.SettingsHomeViewLayout, opened.NavigationRoute);
        using var layout = await Open<SettingsHomeViewLayoutViewModel>();
        Assert.True(layout.IsSeparateLayout);

        // The toggle flips between the two layouts: Separate becomes Combined here, and the second
        // toggle goes back to Separate. Each change reaches both the open home screen and the
        // stored preference.
        layout.ToggleHomeLayoutCommand.Execute(null);

        Assert.Equal(HomeLayoutType.Combined, home.LayoutType);
        Assert.Equal(HomeLayoutType.Combined, Resolve<IMobilePreferencesManager>().HomeLayoutType);
        // The settings list updates its label asynchronously, so it is polled rather than read at
        // once.
        await Until(() => settings.ItemsCollection.Single().ActiveOption == "Combined");
        layout.ToggleHomeLayoutCommand.Execute(null);
        Assert.Equal(HomeLayoutType.Separate, home.LayoutType);
    }

    [Fact]
    public async Task AboutShowsTheUserCompanyVersionsAndLastSync()
    {
        await WorkListAsync<PendingsViewModel>();
        var menu = await Open<MenuViewModel>();
        Fake.ClearCalls();

        menu.AboutCommand.Execute(null);

        // Index 0 of the recorded OK dialog is its title and index 1 its body.
        var about = Fake.Called("WithOkButton").Single();
        Assert.Equal("About", about[0]);
        // The body lists user, company, operating system, app version, back office version and the
        // last sync time, one per line. The sync date has two-digit, two-digit and four-digit
        // parts.
        Assert.Matches(@"^User: TECH1\nCompany: 100\nOperating system: \S+ \S+\nVersion: .*\nBack office version: stand-in 1\.0\nLast sync: \d\d/\d\d/\d{4} ", (string)about[1]);
    }

    [Fact]
    public async Task FiveQuickTapsAndTodaysCodeSendTheDiagnosticLogsToSupport()
    {
        await LogInAsync();
        var dashboard = await Open<DashboardViewModel>();
        Fake.ClearCalls();
        // Four taps are not enough: no number prompt appears until the fifth.
        for (var tap = 0; tap < 4; tap++)
            dashboard.TriggerClicksCountCalculationCommand.Execute(null);
        Assert.Empty(Fake.Called("WithNumbersInput"));
        dashboard.TriggerClicksCountCalculationCommand.Execute(null);

        var prompt = Fake.Called("WithNumbersInput").Single();
        // Argument 4 is the prompt's validator. It accepts today's date written as month, day and
        // four-digit year, so a fixed past date fails.
        Assert.False(((Func<string, bool>)prompt[4])("01011999"));
        Assert.True(((Func<string, bool>)prompt[4])(DateTime.Now.ToString("MMddyyyy")));
        // The server's count of support logs is read under a lock on the server data before
        // sending, so the later check counts only this send.
        int sent;
        lock (ServerData)
            sent = ServerData.SupportLogs.Count;
        ((Action)prompt[5])();

        await Until(() => Fake.Called("ShowToast").Any());
        Assert.Equal("The logs were sent.", Fake.Called("ShowToast").Single()[0]);
        await FlushedAsync();
        lock (ServerData)
            Assert.Equal(sent + 1, ServerData.SupportLogs.Count);
    }

    [Fact]
    public async Task LogoutShowsTheLoginScreenWipesTheDeviceAndKeepsUnsentWorkForTheNextLogin()
    {
        await WorkListAsync<PendingsViewModel>();
        // Opening the list and disposing it at once brings the purchase orders onto the device, so
        // po3 can be opened for editing while the server is down.
        using (await Open<PurchaseOrdersViewModel>()) { }
        var queue = Resolve<PersistentClient>();
        NavigationArgs opened = null;

        await WhileServerDownAsync(async () =>
        {
            using var edit = await Open<EditPurchaseOrderViewModel>(new EditPoParameter { PoId = Seeded("po3"), NavSource = EditPoParameter.EditSource.ViewPoFromList });
            // The queued answer is taken by the input prompt that the add-summary command opens.
            Fake.Answers.Enqueue("Kept through the logout");
            await edit.AddSummaryCommand.ExecuteAsync(null);
            await edit.SavePoCommand.ExecuteAsync(null);
            var menu = await Open<MenuViewModel>();
            opened = await NavigatedAsync(menu, () => menu.LogoutCommand.ExecuteAsync(null));
        });

        Assert.Equal(NavigationRoutes.Login, opened.NavigationRoute);
        Assert.False(Resolve<IUserManager>().HasCurrentSession());
        // Logout removes the purchase order from the device.
        Assert.Null(await Resolve<IPurchaseOrdersManager>().GetPurchaseOrderAsync(Seeded("po3")));
        // The unsent save stays in the persistent queue as one message.
        Assert.Equal(1, queue.PendingMessagesCount);
        await LogInAsync();
        await FlushedAsync();
        // After logging back in and flushing, the server holds the summary typed before the
        // logout.
        Assert.Equal("Kept through the logout", (await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(Seeded("po3"))).PoHdr.Request);
    }
}
