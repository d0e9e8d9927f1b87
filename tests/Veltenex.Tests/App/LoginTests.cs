/*
 * Drives the login screen model and the side menu through the app's container. It checks the
 * routes each one raises, the session held by the user manager and the lookups stored at login. A
 * shared helper opens a fresh login screen, records every route it raises and fills in company,
 * user and password. It first logs out any session an earlier test in the App collection left
 * behind. Tests in that collection share the container, the fake dialog service and the server
 * data, so each test brings the device to the state it needs.
 */
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Login;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// Logging in and logging out through the login screen and the side menu against the stand-in server.
[Collection("App")]
public class LoginTests
{
    /// <summary>
    /// Logging out first makes each test start without a session, whatever the previous test left.
    /// The returned list fills as the screen navigates, so an empty list means nothing was opened.
    /// </summary>
    private static async Task<(LoginViewModel Screen, List<NavigationRoutes> Routes)> LoginScreenAsync(string user, string password)
    {
        if (Resolve<IUserManager>().HasCurrentSession())
            await Resolve<ILoginFacade>().LogoutAsync();
        var screen = await Open<LoginViewModel>();
        var routes = new List<NavigationRoutes>();
        screen.NavigationEvent += (_, e) => routes.Add(e.NavigationRoute);
        (screen.CompanyId, screen.EmployeeId, screen.Password) = ("100", user, password);
        return (screen, routes);
    }

    [Fact]
    public async Task SeededUserLogsInWithSessionAndLookupsOpensTheDashboardAndLogsOut()
    {
        var (screen, routes) = await LoginScreenAsync("tech1", "dana123");

        await screen.LoginCommand.ExecuteAsync(null);

        Assert.Equal([NavigationRoutes.Main], routes);
        // The user is typed in lower case, but the session holds it upper-cased.
        Assert.Equal("TECH1", Resolve<IUserManager>().GetCurrentSession().Username);
        Assert.Equal("Dana Ruiz", (await Resolve<ILookUpManager>().GetLoggedEmployeesAsync()).Name);
        Assert.NotEmpty(await Resolve<ILookUpManager>().GetWorkTypesAsync());

        var menu = await Open<MenuViewModel>();
        menu.NavigationEvent += (_, e) => routes.Add(e.NavigationRoute);
        await menu.LogoutCommand.ExecuteAsync(null);

        Assert.Equal(NavigationRoutes.Login, routes.Last());
        Assert.False(Resolve<IUserManager>().HasCurrentSession());
        // After logout the work types read back empty, so logging out also clears the lookups
        // stored at login.
        Assert.Empty(await Resolve<ILookUpManager>().GetWorkTypesAsync());
    }

    [Fact]
    public async Task WrongPasswordShowsTheErrorAndStoresNothingAndAnEmptyUserNameIsRefused()
    {
        var (screen, routes) = await LoginScreenAsync("TECH1", "wrong");

        await screen.LoginCommand.ExecuteAsync(null);

        Assert.True(screen.IsBannerShown);
        Assert.Equal(AppStrings.LoginCannotIdentifyYou, screen.ErrorText);
        // A refused login clears the typed password and raises no navigation.
        Assert.Empty(screen.Password);
        Assert.Empty(routes);
        Assert.False(Resolve<IUserManager>().HasCurrentSession());

        screen.EmployeeId = " ";
        screen.Password = "dana123";
        // A user name made of a single space counts as empty, so the command cannot run even with
        // a password typed.
        Assert.False(screen.LoginCommand.CanExecute(null));
    }

    [Fact]
    public async Task DifferentUserWithUnsentChangesIsWarnedAndMayDropThem()
    {
        await LogInAsync();
        await Resolve<ILoginFacade>().LogoutAsync();
        // A write of the logged-out technician that the server refuses without a session stays queued.
        var appointment = Seeded("a1");
        // The warning below reports one such queued message and names the previous user and
        // company.
        await Resolve<PersistentClient>().QueueRequestAsync(new QueuableHttpMessage(Environment.GetEnvironmentVariable("VELTENEX_BASE_URL")
            + "mobile/appointments", HttpMethod.Put, $"{{\"Id\":\"{appointment}\",\"Note\":\"unsent\"}}"));
        var (screen, routes) = await LoginScreenAsync("TECH2", "lee123");

        // Index 3 of the recorded dialog arguments is the cancel callback and index 2 the OK
        // callback. Cancelling first must leave no session; accepting then logs the new user in.
        foreach (var choice in new[] { 3, 2 })
        {
            Fake.ClearCalls();
            // The command is not awaited yet: it waits on the warning dialog, whose callback has
            // to be invoked before the login can finish.
            var login = screen.LoginCommand.ExecuteAsync(null);
            var warning = Fake.Called("WithOkCancelButtons").Single();
            Assert.Equal(string.Format(AppStrings.LoginWarningMessage, 1, "TECH1", "100"), warning[1]);
            await ((Func<Task>)warning[choice])();
            await login;
            Assert.Equal(choice == 2, Resolve<IUserManager>().GetCurrentSession()?.Username == "TECH2");
        }

        // Only the accepted attempt navigates, and only once, to the main screen.
        Assert.Equal([NavigationRoutes.Main], routes);
        await FlushedAsync();
        // After the queue is flushed, the server's note is not the queued one, so accepting the
        // warning dropped the unsent change.
        Assert.NotEqual("unsent", (await Resolve<AppointmentProxy>().GetAppointmentsDetailAsync([appointment])).Data[0].Note);
    }
}
