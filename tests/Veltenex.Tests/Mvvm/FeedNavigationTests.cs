/*
 * Checks that choosing a row in the purchase order list raises NavigationEvent with the edit route
 * and a parameter carrying that order's Id. The view model comes from the shared TinyIoC container
 * and is seeded with one row, and a handler captures the event arguments.
 */
using TinyIoC;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Tests.App;
using Xunit;

namespace Veltenex.Tests.Mvvm;

[Collection("App")]
public class FeedNavigationTests
{
    [Fact]
    public async Task SelectingARowNavigatesWithItsParameter()
    {
        var viewModel = TinyIoCContainer.Current.Resolve<PurchaseOrdersViewModel>();
        var poId = Guid.NewGuid();
        viewModel.ItemsCollection.ReplaceWith([new PurchaseOrderItemViewModel(new PurchaseOrderWrapper { Id = poId, Number = "7", WorkOrders = [] }, () => { })]);
        // Stays null if no event is raised, and the first assertion then fails with a
        // NullReferenceException.
        NavigationArgs navigation = null;
        viewModel.NavigationEvent += (_, e) => navigation = e;

        await viewModel.ItemSelectedCommand.ExecuteAsync(viewModel.ItemsCollection[0]);

        Assert.Equal(NavigationRoutes.EditPurchaseOrder, navigation.NavigationRoute);
        Assert.Equal(poId, Assert.IsType<EditPoParameter>(navigation.Param).PoId);
    }
}
