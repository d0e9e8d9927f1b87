/*
 * Drives the order item screens: the item list and its sort options, the price book search, and
 * the add screens for stock items, labour, templates and flat rates. It also covers the line
 * editors and the warehouse stock picker. Each test puts a seeded order on the device, opens the
 * screen with the parameter the app would pass and sets values as a user would. It then checks
 * both the screen's computed text and the line the server stored after saving. Action sheets, time
 * pickers and confirmations take their answers from Fake.Answers in queue order. Orders o2 and o6
 * are edited by several tests, so lines there are looked up by item or id.
 */
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Order;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The items of an order, the price book, adding and editing lines, warehouse stock.
[Collection("App")]
public class OrderItemsTests
{
    [Fact]
    public async Task ItemsOfAnOrderShowWithPricesAndSort()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<OrderItemsViewModel>(new OrderNavigationParameter(order));

        // The list starts with SVC-DIAG ahead of CAP-4505. Sorting by item number reverses them,
        // and the last row is flagged IsLast.
        Assert.Equal(["SVC-DIAG", "CAP-4505"], screen.ItemsCollection.Select(i => i.Title));
        // Prices show as labelled text; this line's price is 89 with no decimals.
        Assert.Equal("Price: 89", screen.ItemsCollection[0].Price);
        // Six sort options are offered when prices are shown; the next test gets no price sorts
        // without them.
        Assert.Equal(6, screen.SortItems.Count);
        await screen.SortOrderChanged.ExecuteAsync(screen.SortItems.Single(s => s.Order == OrderItemsSortOrder.ItemNumber));
        Assert.Equal(["CAP-4505", "SVC-DIAG"], screen.ItemsCollection.Select(i => i.Title));
        Assert.Equal(AppStrings.ItemNumber, screen.SelectedSortTitle);
        Assert.True(screen.ItemsCollection[1].IsLast);
    }

    [Fact]
    public async Task WithoutPriceDisplayNeitherPricesNorPriceSortsAreOffered()
    {
        // This order is opened as the second technician, for whom prices are not displayed.
        var screen = await Open<OrderItemsViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync("o3", "TECH2", "lee123")));

        Assert.False(screen.ItemsCollection[0].DisplayPrice);
        Assert.DoesNotContain(screen.SortItems, s => s.Order is OrderItemsSortOrder.Price or OrderItemsSortOrder.ExtendedPrice);
    }

    [Fact]
    public async Task PriceBookSearchByDescriptionAndTypeOpensTheMatchingAddScreen()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<SearchForItemsViewModel>(order);
        var routes = Routes(screen);

        // A description search matches both the capacitor item and the capacitor kit template.
        screen.SearchQuery = "capacitor";
        await screen.SearchCommand.ExecuteAsync(null);
        Assert.Equal(["CAP-4505", "TPL-CAPKIT"], screen.ItemsCollection.Select(i => i.Title));

        // The sheet's answer is queued as the enum's integer value, choosing Template as the item
        // type.
        Fake.Answers.Enqueue((int)SearchItemType.Template);
        await screen.ChipSelectedCommand.ExecuteAsync(screen.ChipsCollection.Single(c => c.ActionType == ChipActionType.ItemType));
        await screen.SearchCommand.ExecuteAsync(null);
        var template = Assert.Single(screen.ItemsCollection);
        // A template row carries its component item numbers.
        Assert.Equal(["CAP-4505", "LAB-TECH"], template.Entity.Components.Select(c => c.ItemNo));

        template.AddCommand.Execute(null);
        Assert.Equal([NavigationRoutes.AddNewTemplate], routes);
    }

    /// <summary>
    /// Finds the item in the price book by item number and opens the add screen of type T with it.
    /// </summary>
    private static async Task<T> AddScreenAsync<T>(Guid order, string itemNo) where T : class, IBasePageViewModel
    {
        var found = (await Resolve<IItemsManager>().SearchAsync("itemNo", itemNo)).Single(i => i.ItemNo == itemNo);
        return await Open<T>(new SearchAddDto(order, found, false));
    }

    [Fact]
    public async Task StockItemIsAddedWithQuantityAndWarehouseAndReachesTheServer()
    {
        var order = await OrderOnDeviceAsync("o2");
        var screen = await AddScreenAsync<AddNewItemViewModel>(order, "FLT-1620");
        var routes = Routes(screen);

        Assert.Equal("Air filter 16x20x1", screen.DescriptionValue);
        // The price comes from the price book: 12.5 per filter.
        Assert.Equal(12.5m, screen.PriceValue.Result);
        screen.QtyValue = 3m;
        // The warehouse is chosen by its index in the dropdown, looked up from the text the
        // dropdown shows.
        screen.WarehouseDropdown.SelectionChangedCommand.Execute(screen.WarehouseDropdown.IndexOf("VAN1 - Truck 1 (Dana)"));
        // Extended price is quantity times price, 3 × 12.50 = 37.50, shown with two decimals.
        Assert.Equal("37.50", screen.ExtendedPriceValue);
        await screen.AddToOrderCommand.ExecuteAsync(null);

        Assert.Equal([NavigationRoutes.Back], routes);
        var line = (await ServerOrderAsync(order)).Details.Single(d => d.ItemNo == "FLT-1620");
        // The server line holds the quantity as a double, the extended price as a decimal, and the
        // warehouse code.
        Assert.Equal((3d, 37.5m, "VAN1"), (line.QtyOrd, line.Extended, line.WhId));
        // The new line's id is on the device as well.
        Assert.Contains(await Resolve<IItemsManager>().GetItemsAsync(order), d => d.Id == line.Id);
    }

    [Fact]
    public async Task LabourIsAddedFromPickedTimesForTheSignedInTechnician()
    {
        var order = await OrderOnDeviceAsync("o2");
        var screen = await AddScreenAsync<AddNewLaborViewModel>(order, "LAB-TECH");
        var day = DateTime.Today;

        // The signed-in technician is preselected as the employee.
        Assert.Equal("Dana Ruiz", screen.EmployeeDropdown.SelectedOption);
        // Each picker takes the next queued time: start at 08:15 and stop at 10:45 today.
        Fake.Answers.Enqueue(day.AddHours(8.25));
        await screen.OpenStartTimePickerCommand.ExecuteAsync(null);
        Fake.Answers.Enqueue(day.AddHours(10.75));
        await screen.OpenStopTimePickerCommand.ExecuteAsync(null);
        // 2.5 billable hours come to 237.50, which is 95 per hour.
        Assert.Equal(2.5m, screen.BillableDurationValue.Result);
        Assert.Equal("237.50", screen.ExtendedPriceValue);
        await screen.AddToOrderCommand.ExecuteAsync(null);

        // The stored start is converted to local time before comparing, so this test's line is
        // found among labour lines added earlier.
        var line = (await ServerOrderAsync(order)).Details.Single(d => d.ItemNo == "LAB-TECH" && d.StartDateTime?.ToLocalTime() == day.AddHours(8.25));
        Assert.Equal(("TECH1", 2.5, 237.5m), (line.EmpId, line.BillableDuration, line.Extended));
    }

    [Fact]
    public async Task LabourWithAnEmptiedBillableDurationCannotBeAdded()
    {
        var screen = await AddScreenAsync<AddNewLaborViewModel>(await OrderOnDeviceAsync("o2"), "LAB-TECH");
        // With the defaults, the labour line can be added.
        Assert.True(screen.AddToOrderCommand.CanExecute(null));

        // As the two-way binding does when the field is emptied.
        screen.GetType().GetProperty(nameof(screen.BillableDurationValue)).SetValue(screen, OptionalResult<decimal>.None);
        // An emptied billable duration disables adding.
        Assert.False(screen.AddToOrderCommand.CanExecute(null));
    }

    [Fact]
    public async Task TemplateIsAddedWithTheChosenComponentsPricedFromThem()
    {
        var order = await OrderOnDeviceAsync("o2");
        var screen = await AddScreenAsync<AddNewTemplateViewModel>(order, "TPL-CAPKIT");

        Assert.Equal(["CAP-4505", "LAB-TECH"], screen.ItemsCollection.Select(c => c.ItemNumber));
        // Including all items selects every component; deselecting the labour component leaves one
        // selected.
        screen.IncludeAllItems = true;
        screen.ItemsCollection[1].IsSelected = false;
        Assert.Equal("1 " + AppStrings.SelectedTitle, screen.IncludedSelectedItemsCountTitle);
        screen.ItemsCollection[0].Quantity = 2m;
        await screen.AddToQuoteCommand.ExecuteAsync(null);

        var lines = (await ServerOrderAsync(order)).Details;
        // The template's own line is priced at 0, and the cost lies in the component lines grouped
        // under it.
        Assert.Equal(0m, lines.Single(d => d.ItemNo == "TPL-CAPKIT").Extended);
        var component = lines.Single(d => d.ItemNo == "CAP-4505" && d.GroupId != null);
        // The component line: 2 units at 38 each give 76.
        Assert.Equal((2d, 76m), (component.QtyOrd, component.Extended));
        // The deselected labour component is not added to the group.
        Assert.DoesNotContain(lines, d => d.ItemNo == "LAB-TECH" && d.GroupId == component.GroupId);
    }

    [Fact]
    public async Task FlatRateIsAddedAtTheChosenTier()
    {
        var order = await OrderOnDeviceAsync("o2");
        var screen = await AddScreenAsync<AddNewFlatRateViewModel>(order, "FR-TUNEUP");

        // The first tier is preselected and shown as name and price.
        Assert.Equal("Preferred Pricing 1:149", screen.FlatRatePriceDropdown.SelectedOption);
        // Index 4 is the tier priced 199, so two of them give an extended price of 398.
        screen.FlatRatePriceDropdown.SelectionChangedCommand.Execute(4);
        screen.FlatRateQtyValue = 2;
        await screen.AddToOrderCommand.ExecuteAsync(null);

        // Last is used because other tests may also add this flat rate to o2.
        var line = (await ServerOrderAsync(order)).Details.Last(d => d.ItemNo == "FR-TUNEUP");
        Assert.Equal((199m, 398m), (line.Price, line.Extended));
    }

    [Fact]
    public async Task EditedQuantityTakesTheRecalculatedPriceAndTheOrderTotalFollows()
    {
        // o6 is also edited by the declined-offer test below, so only what neither changes is asserted before the edit.
        var order = await OrderOnDeviceAsync("o6");
        // Opens the existing line o6d1 in its editor.
        var screen = await Open<OrderItemDetailEditViewModel>(new WorkOrderItemsDetailsParameter { WorkOrderId = order, DetailsId = Seeded("o6d1") });
        var routes = Routes(screen);

        Assert.Equal(("FLT-1620", "MAIN - Main warehouse"), (screen.ItemNumberValue, screen.WarehouseDropdown.SelectedOption));
        // Save stays disabled until something is changed.
        Assert.False(screen.SaveCommand.CanExecute(null));
        screen.QtyValue = 10m;
        // Before saving, 10 × 12.50 = 125.00.
        Assert.Equal("125.00", screen.ExtendedPriceValue);
        Fake.ClearCalls();
        await screen.SaveCommand.ExecuteAsync(null);
        // Saving offers a price recalculated for the new quantity, 10.50 in place of 12.50;
        // argument 2 is the accept callback.
        var offer = Fake.Called("WithOkCancelButtons").Single();
        Assert.Equal(string.Format(AppStrings.ChangePriceText, "12.50", "10.50"), offer[1]);
        await ((Func<Task>)offer[2])();

        Assert.Equal([NavigationRoutes.Back], routes);
        // Accepting gives 10 × 10.50 = 105.00 on the screen and on the server. The subtotal
        // follows because this is the order's only line.
        Assert.Equal("105.00", screen.ExtendedPriceValue);
        var server = await ServerOrderAsync(order);
        Assert.Equal((10.5m, 105m), (server.Details.Single().Price, server.Details.Single().Extended));
        Assert.Equal(105, server.Header.SubTotal);
    }

    [Fact]
    public async Task LabourLineGetsAnotherTechnicianAndALaterStop()
    {
        var order = await OrderOnDeviceAsync("o3");
        var screen = await Open<LaborItemDetailEditViewModel>(new WorkOrderItemsDetailsParameter { WorkOrderId = order, DetailsId = Seeded("o3d2") });

        // The line starts as one billable hour at 95.00.
        Assert.Equal(("Lee Park", 1m, "95.00"), (screen.EmployeeDropdown.SelectedOption, screen.BillableDurationValue.Result, screen.ExtendedPriceValue));
        screen.EmployeeDropdown.SelectionChangedCommand.Execute(screen.EmployeeDropdown.IndexOf("Dana Ruiz"));
        Fake.Answers.Enqueue(DateTime.Today.AddMinutes(11 * 60 + 35));
        await screen.OpenStopTimePickerCommand.ExecuteAsync(null);
        Assert.Equal("142.50", screen.ExtendedPriceValue);
        await screen.SaveCommand.ExecuteAsync(null);

        var line = (await ServerOrderAsync(order)).Details.Single(d => d.Id == Seeded("o3d2"));
        // The server stores the new technician, and the 1.5 hours both as billable duration and as
        // ordered quantity.
        Assert.Equal(("TECH1", 1.5, 1.5, 142.5m), (line.EmpId, line.BillableDuration, line.QtyOrd, line.Extended));
    }

    [Fact]
    public async Task ItemRemovedAfterConfirmationLeavesTheListAndTheServer()
    {
        var order = await OrderOnDeviceAsync("o3");
        var screen = await Open<OrderItemsViewModel>(new OrderNavigationParameter(order));
        var row = screen.ItemsCollection.Single(i => i.Id == Seeded("o3d1"));

        // The first answer chooses Delete in the action sheet, and the second confirms the dialog.
        Fake.Answers.Enqueue(OrderItemsActionType.Delete);
        Fake.Answers.Enqueue(DialogResult.Ok);
        await screen.RemoveItemCommand.ExecuteAsync(row);

        // The row leaves the list after the command returns, so it is polled.
        await Until(() => screen.ItemsCollection.All(i => i.Id != row.Id));
        Assert.Contains(Fake.Called("ShowToast"), a => (string)a[0] == AppStrings.ItemDeleted);
        Assert.DoesNotContain((await ServerOrderAsync(order)).Details, d => d.Id == row.Id);
    }

    [Fact]
    public async Task WarehouseStockShowsWhatIsAvailableAndThePickedWarehouseIsSaved()
    {
        var order = await OrderOnDeviceAsync("o8");
        var item = await Open<OrderItemDetailEditViewModel>(new WorkOrderItemsDetailsParameter { WorkOrderId = order, DetailsId = Seeded("o8d1") });
        NavigationArgs opened = null;
        item.NavigationEvent += (_, e) => opened = e;

        await item.ViewWarehouseInventoryCommand.ExecuteAsync(null);
        Assert.Equal(NavigationRoutes.ItemDetailsEditViewWarehouseInventory, opened.NavigationRoute);
        var stock = await Open<OrderWarehousesInventoryViewModel>(opened.Param);
        Assert.Equal(["Truck 2 (Lee)", "Main warehouse"], stock.ItemsCollection.Select(w => w.Title));
        Assert.Equal(string.Format(AppStrings.WareHouseAvailableQtyString, 60), stock.ItemsCollection[1].Description);
        Assert.True(stock.ItemsCollection[0].IsSelected);
        stock.ItemsCollection[1].SelectWarehouseCommand.Execute(null);

        Assert.Equal("MAIN - Main warehouse", item.WarehouseDropdown.SelectedOption);
        await item.SaveCommand.ExecuteAsync(null);
        Assert.Equal("MAIN", (await ServerOrderAsync(order)).Details.Single(d => d.Id == Seeded("o8d1")).WhId);
    }

    [Fact]
    public async Task ItemsOfACompletedOrderCannotBeOpenedOrRemovedAndACancelledRemovalKeepsTheItem()
    {
        var completed = await Open<OrderItemsViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync("o4")));
        var routes = Routes(completed);
        Fake.ClearCalls();
        // On a completed order, neither selecting nor removing a row navigates or opens the action
        // sheet.
        await completed.ItemSelectedCommand.ExecuteAsync(completed.ItemsCollection[0]);
        await completed.RemoveItemCommand.ExecuteAsync(completed.ItemsCollection[0]);
        Assert.Empty(routes);
        Assert.Empty(Fake.Called("ShowActionSheetAsync"));

        var open = await Open<OrderItemsViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync("o2")));
        Fake.Answers.Enqueue(OrderItemsActionType.Delete);
        // A negative answer to the confirmation leaves the line on the device.
        Fake.Answers.Enqueue(DialogResult.Negative);
        await open.RemoveItemCommand.ExecuteAsync(open.ItemsCollection.Single(i => i.Id == Seeded("o2d1")));
        Assert.Contains(await Resolve<IItemsManager>().GetItemsAsync(Seeded("o2")), d => d.Id == Seeded("o2d1"));
    }

    [Fact]
    public async Task AnItemLineWithoutPriceOrOverTheLimitCannotBeSavedAndADeclinedPriceOfferKeepsTheTypedPrice()
    {
        var order = await OrderOnDeviceAsync("o6");
        var screen = await Open<OrderItemDetailEditViewModel>(new WorkOrderItemsDetailsParameter { WorkOrderId = order, DetailsId = Seeded("o6d1") });

        // 10,000,000,000 × 12.50 exceeds the largest allowed extended price, 9,999,999,999.99. The
        // value is still computed, but the error shows and save is disabled.
        screen.QtyValue = 10_000_000_000m;
        Assert.NotNull(screen.ExtendedPriceValue);
        Assert.Equal(string.Format(AppStrings.ExtendedPriceErrorMessage, "9,999,999,999.99"), screen.ExtendedPriceErrorMessage);
        Assert.False(screen.SaveCommand.CanExecute(null));
        screen.QtyValue = 20m;
        // With no price at all, save is disabled too.
        screen.PriceValue = default;
        Assert.False(screen.SaveCommand.CanExecute(null));

        screen.PriceValue = 12.5m;
        Fake.ClearCalls();
        await screen.SaveCommand.ExecuteAsync(null);
        // Argument 3 is the cancel callback. Declining the recalculated price keeps 12.50, so 20 ×
        // 12.50 = 250 reaches the server.
        await ((Func<Task>)Fake.Called("WithOkCancelButtons").Single()[3])();
        var line = (await ServerOrderAsync(order)).Details.Single();
        Assert.Equal((20d, 12.5m, 250m), (line.QtyOrd, line.Price, line.Extended));
    }
}
