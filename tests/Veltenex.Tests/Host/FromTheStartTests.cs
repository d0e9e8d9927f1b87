using System.Net;
using System.Net.Sockets;
using Android.App;
using MainQueue = Android.OS.MainQueue;
using Mobile.Core.SAL;
using TinyIoC;
using Veltenex.StubServer;
using Xunit;

namespace Veltenex.Tests.Host;

// Jobs run as a person does through stubs/Host: its input lines against the stand-in server, the screens it prints.
[Collection("Android main queue")]
public class FromTheStartTests
{
    const string Login = "type company_edit_text 100\ntype email_edit_text TECH1\ntype password_input_layout dana123\ntap login_button\n";

    /// <summary>The screens the host printed for these input lines on a fresh data folder, the server's data and the folder.</summary>
    internal static (string[] Screens, Store Server, string Folder) Run(string input)
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = ServerHost.Start(port);
        foreach (var (name, path) in new[] { ("BASE", "/"), ("CBM", ""), ("FTNI", "") })
            Environment.SetEnvironmentVariable($"VELTENEX_{name}_URL", $"http://127.0.0.1:{port}{path}");
        var documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
        var output = new StringWriter();
        var folder = Directory.CreateTempSubdirectory("veltenex-host").FullName;
        try
        {
            Assert.Equal(0, Veltenex.Host.Program.Run(folder, new StringReader(input), output));
        }
        finally
        {
            foreach (var activity in ActivityThread.Activities.ToList())
                activity.Finish();
            MainQueue.RunUntilIdle();
            TinyIoCContainer.Current.Resolve<PersistentClient>().Stop();
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", documents);
            Task.Run(() => server.StopAsync()).Wait();
        }
        return (output.ToString().Split("\n> "), (Store)server.Services.GetService(typeof(Store)), folder);
    }

    // The drawer header's taps come a host's settle time (over half a second) apart: the 1-second tap guard of a view's
    // click handler swallowed all but the first, so the five taps never opened the prompt.
    [Fact]
    public void FiveQuickTapsOnTheSideMenuHeaderAskForTheSupportCode()
    {
        var (screens, _, _) = Run(Login + "tap android:home\n" + string.Concat(Enumerable.Repeat("tap side_menu_nav_view/header\n", 5)));
        Assert.DoesNotContain("Send the app logs to support?", screens[^2]);
        Assert.Contains("android:message TextView \"Send the app logs to support?\"", screens[^1]);
        Assert.Contains("edit EditText", screens[^1]);
    }

    // Nothing handed Firebase's token to the app (its messaging service was missing), so the login registered no push token.
    [Fact]
    public void TheDeviceTokenFromPlayServicesGoesWithTheLoginsPushRegistration()
    {
        var (_, server, folder) = Run(Login);
        Assert.StartsWith("fcm-", server.PushTokens["TECH1"]);
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "firebase-token")), server.PushTokens["TECH1"]);
    }
}
