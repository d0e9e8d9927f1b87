using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// Jobs 58-63: the day's purchase orders, creating and editing one (with a photo), and ordering or linking a work-order item.
[Collection("App")]
public class PurchaseOrderTests
{
    private static string[] Rows(PurchaseOrdersViewModel tab)
        => tab.ItemsCollection.Select(p => $"{p.ItemId} {p.VendorName} {p.Total} {p.Status} {p.LinkedOrdersTitle}").ToArray();

    [Fact]
    public async Task PurchaseOrdersTabShowsTheDaysOrdersAndOpensOne()
    {
        await WorkListAsync<PendingsViewModel>();
        using var tab = await Open<PurchaseOrdersViewModel>();

        Assert.Contains("#7001 Metro HVAC Supply $80.00 Ordered Harbor View Apartments", Rows(tab));
        Assert.DoesNotContain(Rows(tab), r => r.StartsWith("#6990")); // Lee's
        var opened = await NavigatedAsync(tab, () => tab.ItemSelectedCommand.ExecuteAsync(tab.ItemsCollection.Single(p => p.ItemId == "#7001")));

        Assert.Equal(NavigationRoutes.EditPurchaseOrder, opened.NavigationRoute);
        Assert.Equal(Seeded("po1"), ((EditPoParameter)opened.Param).PoId);
    }

    // The item search of a purchase order: search by description and add the first result.
    private static async Task AddFoundItemAsync(BasePurchaseOrderViewModel screen, string text)
    {
        var opened = await NavigatedAsync(screen, () => screen.AddItemCommand.Execute(null));
        Assert.Equal(NavigationRoutes.SearchItemsForPurchaseOrder, opened.NavigationRoute);
        using var search = await Open<SearchItemsForPurchaseOrderViewModel>(opened.Param);
        search.SearchQuery = text;
        await search.SearchCommand.ExecuteAsync(null);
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
        Assert.Equal(("Heating & cooling", "Open"), (create.DepartmentsDropdown.SelectedOption, create.PoStatusDropdown.SelectedOption));
        Assert.False(create.SavePoCommand.CanExecute(null));

        create.VendorsDropdown.CurrentSelection = create.VendorsDropdown.IndexOf("Metro HVAC Supply");
        await AddFoundItemAsync(create, "capacitor");
        Fake.Answers.Enqueue("Spare capacitors for the van");
        await create.AddSummaryCommand.ExecuteAsync(null);
        Assert.Equal(("Items to order (1)", "$14.00"), (create.ItemsTitle, create.TotalAmount));
        var count = tab.ItemsCollection.Count;
        Fake.ClearCalls();
        var back = await NavigatedAsync(create, () => create.SavePoCommand.ExecuteAsync(null));

        Assert.Equal(NavigationRoutes.Back, back.NavigationRoute);
        Assert.Equal("Purchase order created", Fake.Called("ShowToast").Single()[0]);
        await Until(() => tab.ItemsCollection.Count == count + 1);
        var id = tab.ItemsCollection[0].PoId;
        await FlushedAsync();
        var created = await Resolve<PurchaseOrdersProxy>().GetPurchaseOrderDetailsAsync(id);
        Assert.Equal(("SUP01", "Open", "HVAC", "Spare capacitors for the van", "TECH1"),
            (created.PoHdr.VendorId, created.PoHdr.Status, created.PoHdr.DeptId, created.PoHdr.Request, created.PoHdr.EnteredBy));
        Assert.Equal(("CAP-4505", 1m, 14m), (created.PoDets.Single().ItemNo, created.PoDets.Single().QtyOrd, created.PoDets.Single().Cost));
    }
}
