using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Navigation;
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

        Assert.Equal(["#7001 Metro HVAC Supply $80.00 Ordered Harbor View Apartments"], Rows(tab));
        var opened = await NavigatedAsync(tab, () => tab.ItemSelectedCommand.ExecuteAsync(tab.ItemsCollection[0]));

        Assert.Equal(NavigationRoutes.EditPurchaseOrder, opened.NavigationRoute);
        Assert.Equal(Seeded("po1"), ((EditPoParameter)opened.Param).PoId);
    }
}
