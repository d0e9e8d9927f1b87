/*
 * Runs the Android app as the platform would, against a local HTTP server. Each test instance gets
 * its own free port and a fresh temporary data folder. The constructor points the app's URLs at
 * the server, installs the main queue and runs MainApplication.OnCreate before any activity is
 * launched. The test logs in, waits for the dashboard and its work list, then finishes the
 * activity and launches again to confirm the saved session skips login. Tapping the side-menu
 * header five times must then open the support-log prompt. Dispose stops the persistent client and
 * then the server.
 */
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.OS;
using Environment = System.Environment;
using Android.Runtime;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Navigation;
using Google.Android.Material.TextField;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.SAL;
using TinyIoC;
using Veltenex.Mobile.Droid;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard;
using Veltenex.StubServer;
using Xunit;

namespace Veltenex.Tests.App008;

/// <summary>
/// The app started as Android starts it (its Application, then the launcher activity, on the main
/// queue) against the server stand-in, with its files in a temporary folder.
/// </summary>
[Collection("Android main queue")]
public sealed class AppStartTests : IDisposable
{
    private readonly WebApplication server;

    public AppStartTests()
    {
        // The OS frees the chosen port when FreePort's listener is disposed, so the server can
        // bind it.
        var port = FreePort();
        server = ServerHost.Start(port);
        Environment.SetEnvironmentVariable("VELTENEX_BASE_URL", $"http://127.0.0.1:{port}/");
        Environment.SetEnvironmentVariable("VELTENEX_CBM_URL", $"http://127.0.0.1:{port}");
        Environment.SetEnvironmentVariable("VELTENEX_FTNI_URL", $"http://127.0.0.1:{port}");
        // A fresh folder means the first launch finds no saved session and shows login.
        Context.DataDirectory = Directory.CreateTempSubdirectory("veltenex-app008").FullName;
        // Like Xamarin.Android, the app's documents folder (SpecialFolder.MyDocuments) lies in its own data.
        Environment.SetEnvironmentVariable("HOME", Context.DataDirectory);
        Directory.CreateDirectory(Path.Combine(Context.DataDirectory, "Documents"));
        // The queue must be installed before its Context is handed to MainThread, so MAUI
        // main-thread calls are posted onto this queue.
        MainQueue.Install();
        MainThread.Context = MainQueue.Context;
        // The Application is created before any activity, in the same order Android uses.
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
    }

    [Fact]
    public void WithoutSessionLoginOpensTheDashboardWhichTheNextStartOpensAtOnce()
    {
        var activity = Launch();
        // RunUntil pumps the main queue until the condition holds or the timeout in milliseconds
        // runs out, and the test asserts that the condition was reached.
        Assert.True(MainQueue.RunUntil(() => Screen<LoginFragment>(activity)?.View != null, 20000));

        var login = Screen<LoginFragment>(activity).View;
        login.FindViewById<TextInputLayout>(Resource.Id.company_edit_text).EditText.Text = "100";
        login.FindViewById<TextInputLayout>(Resource.Id.email_edit_text).EditText.Text = "TECH1";
        login.FindViewById<TextInputLayout>(Resource.Id.password_input_layout).EditText.Text = "dana123";
        login.FindViewById<Button>(Resource.Id.login_button).PerformClick();

        Assert.True(MainQueue.RunUntil(() => Screen<DashboardFragment>(activity) != null, 30000));
        // The dashboard can appear before its list is filled from the server, so the test waits
        // separately for at least one item.
        Assert.True(MainQueue.RunUntil(() => WorkList(activity)?.GetAdapter()?.ItemCount > 0, 30000));

        activity.Finish();
        // The second launch uses the same data folder, so it should find the session saved by the
        // first login.
        var restarted = Launch();
        Assert.True(MainQueue.RunUntil(() => Screen<DashboardFragment>(restarted) != null, 30000));
        Assert.Null(Screen<LoginFragment>(restarted));

        // Five quick taps on the side menu's header ask for the support code: its click handler's default 1-second
        // guard swallowed all but the first tap, so the prompt never opened.
        var header = Screen<DashboardFragment>(restarted).View.FindViewById<NavigationView>(Resource.Id.side_menu_nav_view).GetHeaderView(0);
        bool asked() => Shown.Dialogs.Any(d => d.IsShowing && d.Window.DecorView.FindViewById<TextView>(16908299)?.Text == "Send the app logs to support?");
        // Each pass checks the prompt is not showing yet, so it must open only after the fifth
        // tap; 50 ms gaps keep all five taps well inside one second.
        for (var tap = 0; tap < 5; tap++)
        {
            Assert.False(asked());
            Thread.Sleep(50);
            header.PerformClick();
            MainQueue.RunUntilIdle();
        }
        Assert.True(asked());
    }

    public void Dispose()
    {
        MainThread.Context = null;
        TinyIoCContainer.Current.Resolve<PersistentClient>().Stop();
        // StopAsync runs on a pool thread before the test blocks on it, away from any context on
        // the test thread.
        Task.Run(() => server.StopAsync()).Wait();
    }

    private static MainActivity Launch()
    {
        ActivityThread.Start(new Intent(Application.Context, typeof(MainActivity)), null, -1);
        // Waits for a MainActivity that is not finishing, so it skips the one finished just before
        // a relaunch.
        MainQueue.RunUntil(() => ActivityThread.Current is MainActivity { IsFinishing: false });
        return (MainActivity)ActivityThread.Current;
    }

    /// <summary>
    /// Returns null when no fragment of that type is attached; the callers' ?. checks depend on
    /// this.
    /// </summary>
    private static T Screen<T>(FragmentActivity activity) where T : Fragment =>
        activity.SupportFragmentManager.Fragments.OfType<T>().FirstOrDefault();

    private static RecyclerView WorkList(MainActivity activity) =>
        activity.GetDashboardFragmentFromBackStack()?.View?.FindViewById<RecyclerView>(Resource.Id.homeFeedRecyclerView);

    private static int FreePort()
    {
        // Port 0 lets the OS pick any free loopback port.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
