using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// Jobs 16-25: the items of an order, the price book, adding and editing lines, warehouse stock.
[Collection("App")]
public class OrderItemsTests
{
    [Fact]
    public async Task ItemsOfAnOrderShowWithPricesAndSort()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<OrderItemsViewModel>(new OrderNavigationParameter(order));

        Assert.Equal(["SVC-DIAG", "CAP-4505"], screen.ItemsCollection.Select(i => i.Title));
        Assert.Equal("Price: 89", screen.ItemsCollection[0].Price);
        Assert.Equal(6, screen.SortItems.Count);
        await screen.SortOrderChanged.ExecuteAsync(screen.SortItems.Single(s => s.Order == OrderItemsSortOrder.ItemNumber));
        Assert.Equal(["CAP-4505", "SVC-DIAG"], screen.ItemsCollection.Select(i => i.Title));
        Assert.Equal(AppStrings.ItemNumber, screen.SelectedSortTitle);
        Assert.True(screen.ItemsCollection[1].IsLast);
    }

    [Fact]
    public async Task PriceBookSearchByDescriptionAndTypeOpensTheMatchingAddScreen()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<SearchForItemsViewModel>(order);
        var routes = new List<NavigationRoutes>();
        screen.NavigationEvent += (_, e) => routes.Add(e.NavigationRoute);

        screen.SearchQuery = "capacitor";
        await screen.SearchCommand.ExecuteAsync(null);
        Assert.Equal(["CAP-4505", "TPL-CAPKIT"], screen.ItemsCollection.Select(i => i.Title));

        Fake.Answers.Enqueue((int)SearchItemType.Template);
        await screen.ChipSelectedCommand.ExecuteAsync(screen.ChipsCollection.Single(c => c.ActionType == ChipActionType.ItemType));
        await screen.SearchCommand.ExecuteAsync(null);
        var template = Assert.Single(screen.ItemsCollection);
        Assert.Equal(["CAP-4505", "LAB-TECH"], template.Entity.Components.Select(c => c.ItemNo));

        template.AddCommand.Execute(null);
        Assert.Equal([NavigationRoutes.AddNewTemplate], routes);
    }
}
