/*
 * Drives the purchase order screens through their view models against the stub server. Each test
 * loads a work list or an order onto the device, opens screens with Open and follows their
 * navigation with NavigatedAsync, then checks both the screen and what the server holds once
 * FlushedAsync has been awaited. Prompts are answered ahead of time: a value queued on
 * Fake.Answers is taken by the next command that asks, so it must be queued before that command
 * runs. AddFoundItemAsync, EditAsync and LinkLineAsync hold steps that several tests share. All
 * tests sit in the "App" xUnit collection, so they run one at a time over one shared server state.
 */
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using System.Text.Json.Nodes;
using Microsoft.Maui.Storage;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.StubServer;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The day's purchase orders, creating and editing one (with a photo), and ordering or linking a work-order item.
[Collection("App")]
public class PurchaseOrderTests
{
    /// <summary>
    /// Flattens each row into one string of id, vendor, total, status and linked orders title, so a
    /// whole row can be matched with Contains or by its prefix.
    /// </summary>
    private static string[] Rows(PurchaseOrdersViewModel tab)
        => tab.ItemsCollection.Select(p => $"{p.ItemId} {p.VendorName} {p.Total} {p.Status} {p.LinkedOrdersTitle}").ToArray();

    [Fact]
    public async Task PurchaseOrdersTabShowsTheDaysOrdersAndOpensOne()
    {
        // The day's work list is loaded before the tab opens, as every test here that opens the
        // tab does.
        await WorkListAsync<PendingsViewModel>();
        using var tab = await Open<PurchaseOrdersViewModel>();

        Assert.Contains("#7001 Metro HVAC Supply $80.00 Ordered Harbor View Apartments", Rows(tab));
        Assert.DoesNotContain(Rows(tab), r => r.StartsWith("#6990")); // Lee's
        // NavigatedAsync hands back the navigation that selecting the #7001 row raised, so the
        // route and parameter can be checked.
        var opened = await NavigatedAsync(tab, () => tab.ItemSelectedCommand.ExecuteAsync(tab.ItemsCollection.Single(p => p.ItemId == "#7001")));

        Assert.Equal(NavigationRoutes.EditPurchaseOrder, opened.NavigationRoute);
        // The parameter carries the id of the seeded order behind #7001, which is the order the
        // edit screen loads.
        Assert.Equal(Seeded("po1"), ((EditPoParameter)opened.Param).PoId);
    }

    // The item search of a purchase order: search by description and add the first result.
    private static async Task AddFoundItemAsync(BasePurchaseOrderViewModel screen, string text)
    {
        // The search screen is opened with the parameter of this navigation, so an item found
        // there is added to the screen that asked for it.
        var opened = await NavigatedAsync(screen, () => screen.AddItemCommand.Execute(null));
        Assert.Equal(NavigationRoutes.SearchItemsForPurchaseOrder, opened.NavigationRoute);
        using var search = await Open<SearchItemsForPurchaseOrderViewModel>(opened.Param);
        search.SearchQuery = text;
        await search.SearchCommand.ExecuteAsync(null);
        // Only the first result is added; a search that finds nothing makes First throw and fails
        // the calling test.
        search.ItemsCollection.OfType<SearchItemsForPurchaseOrderItemViewModel>().First().AddCommand.Execute(null);
    }

    [Fact]
    public async Task NewPurchaseOrderWithAFoundItemAndASummaryIsListedAndReachesTheServer()
    {
        await WorkListAsync<PendingsViewModel>();
        using var tab = await Open<PurchaseOrdersViewModel>();
        var opened = await NavigatedAsync(tab, () => tab.CreateNewPurchaseOrderCommand.Execute(null));
        Assert.Equal(NavigationRoutes.CreateNewPurchaseOrder, opened.NavigationRoute);
        using var create = await Open<CreatePurchaseOrderViewModel>(opened.Param);
        // A new order starts with a default department and the Open status, and it cannot be saved
        // before anything is filled in.
        Assert.Equal(("Heating & cooling", "Open"), (create.DepartmentsDropdown.SelectedOption, create.PoStatusDropdown.SelectedOption));
        Assert.False(create.SavePoCommand.CanExecute(null));

        // CurrentSelection takes the option's index, found here by its displayed name.
        create.VendorsDropdown.CurrentSelection = create.VendorsDropdown.IndexOf("Metro HVAC Supply");
        await AddFoundItemAsync(create, "capacitor");
        // The summary prompt takes this queued text, so it is queued before AddSummaryCommand
        // asks.
        Fake.Answers.Enqueue("Spare capacitors for the van");
        await create.AddSummaryCommand.ExecuteAsync(null);
        // One capacitor at 14.00 gives the $14.00 total, which matches the cost of 14 checked on
        // the server below.
        Assert.Equal(("Items to order (1)", "$14.00"), (create.ItemsTitle, create.TotalAmount));
        // The ids listed before saving let the new order be told apart from the orders that other
        // tests in the collection have created.
        var listed = tab.ItemsCollection.Select(i => i.PoId).ToList();
        // With the earlier calls cleared, the save must raise exactly one toast.
        Fake.ClearCalls();
        var back = await NavigatedAsync(create, () => create.SavePoCommand.ExecuteAsync(null));

        Assert.Equal(NavigationRoutes.Back, back.NavigationRoute);
        Assert.Equal("Purchase order created", Fake.Called("ShowToast").Single()[0]);
        // The tab refreshes asynchronously after the save, so the test waits for exactly one extra
        // row instead of checking at once.
        await Until(() => tab.ItemsCollection.Count == listed.Count + 1);
        var id = tab.ItemsCollection.Single(i => !listed.Contains(i.PoId)).PoId;
        // Awaited before reading back through the proxy, so the server holds what the device
        // saved.
        await FlushedAsync();
        var created = await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(id);
        // The server stores codes rather than the names chosen on screen: the vendor as SUP01, the
        // department as HVAC and the entering technician as TECH1.
        Assert.Equal(("SUP01", "Open", "HVAC", "Spare capacitors for the van", "TECH1"),
            (created.PoHdr.VendorId, created.PoHdr.Status, created.PoHdr.DeptId, created.PoHdr.Request, created.PoHdr.EnteredBy));
        Assert.Equal(("CAP-4505", 1m, 14m), (created.PoDets.Single().ItemNo, created.PoDets.Single().QtyOrd, created.PoDets.Single().Cost));
    }

    // A purchase order of the day opened from the purchase orders tab.
    private static async Task<EditPurchaseOrderViewModel> EditAsync(string tag)
    {
        // The list tab is opened and disposed before the edit screen, which is reached from it;
        // the caller owns and disposes the returned screen.
        await WorkListAsync<PendingsViewModel>();
        using (await Open<PurchaseOrdersViewModel>())
            return await Open<EditPurchaseOrderViewModel>(new EditPoParameter { PoId = Seeded(tag), NavSource = EditPoParameter.EditSource.ViewPoFromList });
    }

    /// <summary>
    /// Finds the raw server record whose Id under PoHdr equals the string form of the seeded id;
    /// Single fails if none or several match.
    /// </summary>
    private static JsonObject ServerPurchaseOrder(string tag)
        => ServerData.PurchaseOrders.OfType<JsonObject>().Single(p => Store.S(p["PoHdr"], "Id") == Seeded(tag).ToString());

    /// <summary>
    /// Writes a temp file whose bytes are its own name, queues its path for the next file pick and
    /// returns the bytes, so an upload can be compared later; each call makes a new temp directory,
    /// so two picks never share a path.
    /// </summary>
    private static byte[] Picked(string name)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(name));
        FilePicker.Queued.Enqueue(path);
        return File.ReadAllBytes(path);
    }

    [Fact]
    public async Task PhotoTakenThenReplacedInItsPreviewIsUploadedWithThePurchaseOrder()
    {
        using var edit = await EditAsync("po1");
        // The file is queued before the action sheet answer, so taking a photo receives it.
        Picked("shelf.jpg");
        Fake.Answers.Enqueue(PurchaseOrderDocumentActionType.TakePhoto);
        await edit.AddOrPreviewPhotoCommand.ExecuteAsync(null);
        Assert.Equal("View photo", edit.AddPhotoText);

        // Once a photo exists, the same command previews it instead of asking, so this time it
        // navigates.
        var opened = await NavigatedAsync(edit, () => edit.AddOrPreviewPhotoCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.PreviewPurchaseOrderPhoto, opened.NavigationRoute);
        using var preview = await Open<PreviewPurchaseOrderPhotoViewModel>(opened.Param);
        // The title follows the file's extension: shelf.jpg gives JPG image, and after the
        // replacement label.png gives PNG image.
        Assert.Equal("JPG image", preview.Title);
        var replacement = Picked("label.png");
        Fake.Answers.Enqueue(PurchaseOrderDocumentActionType.PickFromGallery);
        await preview.ReplaceImageCommand.ExecuteAsync(null);
        Assert.Equal("PNG image", preview.Title);
        // Saved without NavigatedAsync, as only the upload is checked.
        await edit.SavePoCommand.ExecuteAsync(null);

        await FlushedAsync();
        // ServerData is locked while it is read so the stub server cannot change it meanwhile; the
        // order's Photo field names the stored file, whose bytes must be the replacement's and not
        // the first photo's.
        lock (ServerData)
            Assert.Equal(replacement, ServerData.Files[Store.S(ServerPurchaseOrder("po1"), "Photo")]);
        // A fresh edit screen loads the order again, so HasPhoto shows that the photo was kept
        // after saving.
        using var reopened = await Open<EditPurchaseOrderViewModel>(new EditPoParameter { PoId = Seeded("po1") });
        Assert.True(reopened.HasPhoto);
    }

    [Fact]
    public async Task EditedHeaderQuantityAndRemovedLineReachTheServer()
    {
        using var edit = await EditAsync("po3");
        // #7002 opens with its two lines and nothing changed, so saving is disabled.
        Assert.Equal(("#7002", "Items to order (2)"), (edit.Title, edit.ItemsTitle));
        Assert.False(edit.SavePoCommand.CanExecute(null));

        edit.PoStatusDropdown.CurrentSelection = edit.PoStatusDropdown.IndexOf("Ordered");
        // Eight filters give the $41.60 total checked below, 5.20 each, once the CAP-4505 line is
        // removed.
        edit.ItemsCollection.Single(i => i.ItemNumber == "FLT-1620").Quantity = 8m;
        // The delete answer is queued before RemoveItemCommand asks for it.
        Fake.Answers.Enqueue(OrderItemsActionType.Delete);
        await edit.RemoveItemCommand.ExecuteAsync(edit.ItemsCollection.Single(i => i.ItemNumber == "CAP-4505"));
        Fake.Answers.Enqueue("Filters for the truck");
        await edit.AddSummaryCommand.ExecuteAsync(null);
        Assert.Equal(("Items to order (1)", "$41.60"), (edit.ItemsTitle, edit.TotalAmount));
        Fake.ClearCalls();
        var back = await NavigatedAsync(edit, () => edit.SavePoCommand.ExecuteAsync(null));

        Assert.Equal(NavigationRoutes.Back, back.NavigationRoute);
        Assert.Equal("Purchase order updated", Fake.Called("ShowToast").Single()[0]);
        await FlushedAsync();
        var saved = await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(Seeded("po3"));
        Assert.Equal(("Ordered", "Filters for the truck"), (saved.PoHdr.Status, saved.PoHdr.Request));
        // Single also proves that the removed line is gone on the server.
        Assert.Equal(("FLT-1620", 8m), (saved.PoDets.Single().ItemNo, saved.PoDets.Single().QtyOrd));
    }

    // A work-order line's detail screen, linked through its purchase order sheet ("create new" or "link to existing").
    private static async Task<(OrderItemDetailEditViewModel Item, NavigationArgs Next)> LinkLineAsync(string line, LinkItemToPurchaseOrderActionType choice)
    {
        // Puts the work order on the device and opens one of its lines; the line must start
        // unlinked, and the queued choice answers the sheet that LinkToPoCommand shows.
        var order = await OrderOnDeviceAsync("j4o1");
        var item = await Open<OrderItemDetailEditViewModel>(new WorkOrderItemsDetailsParameter { WorkOrderId = order, DetailsId = Seeded(line) });
        Assert.False(item.IsLinkedToPo);
        Fake.Answers.Enqueue(choice);
        // The detail screen is returned undisposed, so the caller can watch it change after the
        // purchase order is saved.
        return (item, await NavigatedAsync(item, () => item.LinkToPoCommand.ExecuteAsync(null)));
    }

    [Fact]
    public async Task PartOrderedForAWorkOrderLineOnANewPurchaseOrderIsLinkedToIt()
    {
        var (item, opened) = await LinkLineAsync("j4o1d1", LinkItemToPurchaseOrderActionType.CreateNew);
        Assert.Equal(NavigationRoutes.PrepareItemForNewPurchaseOrder, opened.NavigationRoute);
        using var prepare = await Open<PrepareItemForNewPurchaseOrderViewModel>(opened.Param);
        // Three units are ordered; the $114.00 total below is 38.00 each at the line's price.
        prepare.QtyValue = 3m;
        opened = await NavigatedAsync(prepare, () => prepare.SaveCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.CreateNewPurchaseOrder, opened.NavigationRoute);
        using var create = await Open<CreatePurchaseOrderViewModel>(opened.Param);
        create.VendorsDropdown.CurrentSelection = create.VendorsDropdown.IndexOf("Metro HVAC Supply");
        Assert.Equal(("Items to order (1)", "$114.00"), (create.ItemsTitle, create.TotalAmount)); // at the line's price

        var done = await NavigatedAsync(create, () => create.SavePoCommand.ExecuteAsync(null));

        // A purchase order started from a work order line returns to that line's details rather
        // than simply going back.
        Assert.Equal(NavigationRoutes.ItemDetailsAfterPoChanges, done.NavigationRoute);
        await Until(() => item.IsLinkedToPo);
        // The server's line now holds the new order's guid and number, and that order's one detail
        // points back to the same work order, line and quantity.
        var line = (await ServerOrderAsync(Seeded("j4o1"))).Details.Single(d => d.Id == Seeded("j4o1d1"));
        var po = await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(line.PoHdrGuid.Value);
        Assert.Equal(line.PoNo, po.PoHdr.PoNo);
        Assert.Equal((Seeded("j4o1"), Seeded("j4o1d1"), 3m), (po.PoDets.Single().OrderId, po.PoDets.Single().OrderDetId, po.PoDets.Single().QtyOrd));
    }

    [Fact]
    public async Task WorkOrderLineLinkedToAnExistingPurchaseOrderIsAddedToItOnTheServer()
    {
        var (item, opened) = await LinkLineAsync("j4o1d2", LinkItemToPurchaseOrderActionType.LinkToExistingPo);
        Assert.Equal(NavigationRoutes.SelectPurchaseOrderToLinkItem, opened.NavigationRoute);
        using var select = await Open<SelectPurchaseOrderToLinkItemViewModel>(opened.Param);
        // Picking #7002 opens it for editing with the work order line added.
        opened = await NavigatedAsync(select, () => select.ItemSelectedCommand.ExecuteAsync(select.ItemsCollection.Single(p => p.ItemId == "#7002")));
        Assert.Equal(NavigationRoutes.EditPurchaseOrder, opened.NavigationRoute);
        using var edit = await Open<EditPurchaseOrderViewModel>(opened.Param);
        // The added line comes first, is marked new and carries the item number that the edit
        // screen shows for it.
        Assert.True(edit.ItemsCollection[0].DisplayNewLabel);
        Assert.Equal("FLT-1620", edit.ItemsCollection[0].ItemNumber);

        var done = await NavigatedAsync(edit, () => edit.SavePoCommand.ExecuteAsync(null));

        Assert.Equal(NavigationRoutes.ItemDetailsAfterPoChanges, done.NavigationRoute);
        await Until(() => item.LinkedToPoNumber == "#7002");
        // The server stores the number without the leading # that the device shows.
        Assert.Equal("7002", (await ServerOrderAsync(Seeded("j4o1"))).Details.Single(d => d.Id == Seeded("j4o1d2")).PoNo);
        // Contains rather than Single, as po3 keeps its own lines and another test in the
        // collection changes them.
        Assert.Contains((await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(Seeded("po3"))).PoDets, l => l.OrderDetId == Seeded("j4o1d2"));
    }

    [Fact]
    public async Task LeavingAnEditedPurchaseOrderAsksFirstAndAnUnchangedOneLeavesAtOnce()
    {
        using var edit = await EditAsync("po1");
        // An unchanged screen navigates back at once.
        Assert.Equal(NavigationRoutes.Back, (await NavigatedAsync(edit, () => edit.GoBackCommand.Execute(null))).NavigationRoute);
        // Changing a quantity marks the screen as edited.
        edit.ItemsCollection[0].Quantity = 99m;
        Fake.ClearCalls();

        // With unsaved changes, going back navigates nowhere and asks first; NavigatedAsync gives
        // null when no navigation happened.
        Assert.Null(await NavigatedAsync(edit, () => edit.GoBackCommand.Execute(null)));
        var ask = Fake.Called("WithDestructiveAction").Single();
        Assert.Equal("Unsaved changes", ask[0]);
        // The third argument of the confirmation is the action run on confirming, and running it
        // completes the way back.
        Assert.Equal(NavigationRoutes.Back, (await NavigatedAsync(edit, () => ((Func<Task>)ask[2])())).NavigationRoute);
    }
}
