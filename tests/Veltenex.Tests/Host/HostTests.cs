/*
 * Runs Host.Program against a local server on a free port, feeds it login input, and reads the
 * screens it prints. The first screen must be login and the last the work list without login.
 * Cleanup in finally finishes activities, drains the queue, stops the persistent client, restores
 * XDG_DOCUMENTS_DIR and stops the server.
 */
using System.Net;
using System.Net.Sockets;
using Android.App;
using MainQueue = Android.OS.MainQueue;
using Mobile.Core.SAL;
using TinyIoC;
using Veltenex.StubServer;
using Xunit;

namespace Veltenex.Tests.Host;

// The start as stubs/Host runs it (manifest, Application, launcher activity, the app's own screens) against the stand-in server.
[Collection("Android main queue")]
public class HostTests
{
    [Fact]
    public void StartShowsLoginAndTheSeededUserReachesTheDaysWorkList()
    {
        // The listener is stopped straight away; it only serves to find a free port for the
        // server.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = ServerHost.Start(port);
        Environment.SetEnvironmentVariable("VELTENEX_BASE_URL", $"http://127.0.0.1:{port}/");
        Environment.SetEnvironmentVariable("VELTENEX_CBM_URL", $"http://127.0.0.1:{port}");
        Environment.SetEnvironmentVariable("VELTENEX_FTNI_URL", $"http://127.0.0.1:{port}");
        // The current value is saved so finally can restore it after the host run.
        var documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
        var output = new StringWriter();
        try
        {
            var input = new StringReader("type company_edit_text 100\ntype email_edit_text TECH1\ntype password_input_layout dana123\ntap login_button\n");
            // The host must exit with 0 after working through all the input lines.
            Assert.Equal(0, Veltenex.Host.Program.Run(Directory.CreateTempSubdirectory("veltenex-host").FullName, input, output));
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

        // Screens in the output are separated by "\n== ", so [0] is the first screen and [^1] the
        // last.
        var screens = output.ToString().Split("\n== ");
        Assert.Contains("login_button Button \"Log in\"", screens[0]);
        Assert.Contains("company_edit_text TextInputLayout (hint \"Company ID\")", screens[0]);
        Assert.Contains("homeFeedRecyclerView[1]/orderIdTextView TextView \"10231\"", screens[^1]);
        Assert.Contains("homeFeedRecyclerView[2]/companyNameTextView TextView \"Maple Street Bakery\"", screens[^1]);
        Assert.DoesNotContain("login_button", screens[^1]);
    }
}
