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

    // From the order's kebab: every action sheet crashed (no icon names on the Veltenex.Mobile.Core enums), the request field took no tap, the
    // request sheet's Save sat in its hidden header, and the date picker's OK dropped the date. The login before it registered
    // no push token: nothing handed Firebase's device token to the app (its messaging service was missing). The new order's
    // Items opened under the live order's summary (its frame came first in the home screen).
    [Fact]
    public void FollowUpFromTheOrdersMenuWithRequestAndScheduleOpensTheNewOrder()
    {
        var (screens, server, folder) = Run(Login + "tap homeFeedRecyclerView[1]\ntap moreImageButton\ntap menuItemTextView#3\n"
            + "tap order_create_fragment_request_tappable_layout\ntype editText Replace the run capacitor\ntap confirmButton\n"
            + "tap order_create_fragment_add_schedule_date_button\ntap android:button1\ntap android:button1\n"
            + "tap base_order_create_fragment_include_items_list[1]/itemComponentCheckbox\ntap base_order_create_fragment_create_quote_button\n"
            + "tap action_items_recycler_view[0]\n");
        Assert.Contains("menuItemTextView#3 TextView \"Create follow-up order\"", screens[^11]);
        Assert.Contains("follow_up_text TextView \"Follow-up to 10231\"", screens[^2]);
        Assert.Contains("request_text TextView \"Replace the run capacitor\"", screens[^2]);
        Assert.Contains("schedule_text TextView \"" + DateTime.Now.ToString("MMM dd, yyyy", System.Globalization.CultureInfo.InvariantCulture), screens[^2]);
        Assert.Contains("orderItemsRecyclerView[0]/orderDetailsItemId TextView \"CAP-4505\"", screens[^1]);
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "firebase-token")), server.PushTokens["TECH1"]);
        Assert.Contains(server.Orders.OfType<System.Text.Json.Nodes.JsonObject>(), o => Store.S(o["Header"], "RefOrder") == "10231" && Store.S(o["Header"], "Request") == "Replace the run capacitor");
    }

    // The customer, address and contact sat in the edit-summary card, which read-only (historical, completed) orders hide.
    [Fact]
    public void PastOrderFromTheServiceHistoryShowsItsCustomerReadOnly()
    {
        var (screens, _, _) = Run(Login + "tap homeFeedRecyclerView[1]\ntap moreImageButton\ntap menuItemTextView#4\ntap recyclerViewServiceHistory[6]\n");
        Assert.Contains("infoNoteText TextView \"Historical view\"", screens[^1]);
        Assert.Contains("company_name TextView \"Harbor View Apartments\"", screens[^1]);
        Assert.Contains("department_text TextView \"Plumbing\"", screens[^1]);
        Assert.DoesNotContain("changeStatusButton", screens[^1]);
    }

    // A past order's Items opened under the live order's summary (its frame came first in the home screen) with no lines (the
    // order was not stored); back showed the history list again inside the past order (the items had replaced it).
    [Fact]
    public void PastOrdersItemsTileListsItsLinesReadOnly()
    {
        var (screens, _, _) = Run(Login + "tap homeFeedRecyclerView[1]\ntap moreImageButton\ntap menuItemTextView#4\ntap recyclerViewServiceHistory[3]\n"
            + "tap action_items_recycler_view[0]\nback\n");
        Assert.Contains("orderItemsRecyclerView[0]/orderDetailsItemId TextView \"FLT-1620\"", screens[^2]);
        Assert.Contains("orderItemsRecyclerView[1]/orderDetailsItemId TextView \"LAB-TECH\"", screens[^2]);
        Assert.DoesNotContain("orderItemsAddFAB", screens[^2]);
        Assert.Contains("toolbarTitleTextView TextView \"10228\"", screens[^1]);
        Assert.DoesNotContain("recyclerViewServiceHistory", screens[^1]);
    }

    // A linked quote's Items opened under the live order's summary (the quote's frame came after it in the home screen).
    [Fact]
    public void LinkedQuotesItemsTileListsItsLines()
    {
        var (screens, _, _) = Run(Login + "tap homeFeedRecyclerView[1]\ntap moreImageButton\ntap menuItemTextView#2\ntap linkedQuotesRecyclerView[0]\n"
            + "tap action_items_recycler_view[0]\nback\nback\n");
        Assert.Contains("orderItemsRecyclerView[0]/orderDetailsItemId TextView \"TPL-CAPKIT\"", screens[^3]);
        Assert.Contains("toolbarTitleTextView TextView \"5011\"", screens[^2]);
        Assert.DoesNotContain("orderItemsRecyclerView", screens[^2]);
        Assert.Contains("linkedQuotesRecyclerView[0]/orderIdTextView TextView \"5011\"", screens[^1]);
    }
}
