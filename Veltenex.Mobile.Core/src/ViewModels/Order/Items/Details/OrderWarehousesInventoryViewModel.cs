/*
 * Shows the warehouses holding a positive available quantity of an item, marking the one whose id
 * matches Param.WhId and listing it first. Param gives the item number and the current warehouse
 * id. Loading fetches all warehouses and the item's inventory in parallel, then joins them by
 * warehouse id, ignoring case. Selecting a warehouse clears the other rows, publishes a
 * SelectedWarehouseChangedMessage with its id and goes back. Each row's kebab menu offers a call
 * to the warehouse, with a toast when it has no phone number.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TinyIoC;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.Details;

public class OrderWarehousesInventoryViewModel : SMBaseFeedViewModel<OrderWarehouseItemViewModel>, IPageParameter<OrderWarehousesInventoryParameter>
{
    [Inject]
    public IItemsManager ItemsManager { get; set; }

    [Inject]
    public IActionSheetService ModalActionSheetService { get; set; }

    [Inject]
    public IUserContactUtils UserContactUtils { get; set; }

    [Inject]
    public IToast Toast { get; set; }


    public OrderWarehousesInventoryParameter Param { get; set; }

    public string Title => AppStrings.WarehouseInventoryTitle;

    public string EmptyViewTitle => AppStrings.EmptyWarehouseInventoryTitle;

    public string EmptyViewDescription => AppStrings.EmptyWarehouseInventoryDescription;

    public IAsyncRelayCommand<OrderWarehouseItemViewModel> ShowKebabMenuCommand { get; }

    public OrderWarehousesInventoryViewModel()
    {
        ShowKebabMenuCommand = new AsyncRelayCommand<OrderWarehouseItemViewModel>(ShowKebabMenuAsync);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        var getWarehousesTask = ItemsManager.GetWarehousesAsync();
        var warehouseInventoryListAsync = ItemsManager.GetWarehouseInventoryListAsync(Param.ItemNo);

        // The two requests run concurrently, so Result is read only after both finish and does not
        // block. A fault in either request throws here.
        await Task.WhenAll(getWarehousesTask, warehouseInventoryListAsync);

        var warehouses = getWarehousesTask.Result.ToArray();
        var warehouseInventoryList = warehouseInventoryListAsync.Result.ToArray();

        var orderWarehouseItemViewModels = new List<OrderWarehouseItemViewModel>();
        foreach (var warehouse in warehouses)
        {
            // Rows with zero or negative quantity are skipped, and the first positive matching row
            // wins. For example, with rows WH1:0 and wh1:5, warehouse WH1 is listed with 5. A
            // warehouse with no positive row is left out.
            var warehouseInventory = warehouseInventoryList
                .Where(inventory => inventory.QtyAvailable > 0)
                .FirstOrDefault(inventory => inventory.WhId.Equals(warehouse.WhId, StringComparison.InvariantCultureIgnoreCase));

            if (warehouseInventory != null)
            {
                // The third argument marks the row as initially selected when its id equals
                // Param.WhId, ignoring case.
                var orderWarehouseItemViewModel = new OrderWarehouseItemViewModel(
                    warehouse,
                    warehouseInventory.QtyAvailable,
                    warehouse.WhId.Equals(Param.WhId, StringComparison.InvariantCultureIgnoreCase),
                    OnItemSelectedAction,
                    ShowKebabMenuAsync);
                orderWarehouseItemViewModels.Add(orderWarehouseItemViewModel);
            }
        }

        // The selected warehouse comes first and the rest follow by name. For example, selected C
        // with A and B gives C, A, B.
        ItemsCollection.ReplaceWith(
            orderWarehouseItemViewModels
                .OrderByDescending(warehouse => warehouse.IsSelected)
                .ThenBy(warehouse => warehouse.WareHouseEntity.Name)
        );
    }

    /// <summary>
    /// Deselects every row except the one for the given warehouse and records that row's WhId.
    /// hasSelection is read before the loop; if no row is selected at that moment, nothing is
    /// published and the page stays open.
    /// </summary>
    private void OnItemSelectedAction(WareHouse warehouse)
    {
        string selectedWhId = string.Empty;
        var hasSelection = ItemsCollection.Any(item => item.IsSelected);

        foreach (var item in ItemsCollection)
        {
            // Rows are matched by entity Id, but the value published is the WhId. If no row
            // matches, the empty string is sent.
            if (item.WareHouseEntity.Id != warehouse.Id)
            {
                item.IsSelected = false;
            }
            else
            {
                selectedWhId = item.WareHouseEntity.WhId;
            }
        }

        if (hasSelection)
        {
            BusManager.Publish(new SelectedWarehouseChangedMessage(this, selectedWhId));
            GoBack();
        }
    }

    private async Task ShowKebabMenuAsync(OrderWarehouseItemViewModel itemViewModel)
    {
        var selectedActionResult = await ModalActionSheetService.ShowWarehousesInventoryActionSheetAsync(
            itemViewModel.Title,
            itemViewModel.Address);

        // The method continues only when the user picked Call. Dismissing the sheet or choosing
        // any other action returns.
        if (!selectedActionResult.TryGetValue(out var selectedActionType)
            || selectedActionType != PendingItemActionType.Call)
        {
            return;
        }

        if (string.IsNullOrEmpty(itemViewModel.Phone))
        {
            Toast.ShowToast(
                AppStrings.NoPhoneNumberAvailable + " " + itemViewModel.Title,
                CoreToastLength.Long,
                CoreToastTheme.Error);
            return;
        }

        UserContactUtils.MakeCallTo(itemViewModel.Phone);
    }
}

/// <summary>
/// Data for a snackbar: the message, the button label and the action the button runs. All three
/// must be set at creation and cannot change afterwards.
/// </summary>
public class PoUnlinkedSnackbarInfo
{
    public required string MessageText { get; init; }
    public required string ViewText { get; init; }

    public required Action ViewAction { get; init; }
}

/// <summary>
/// A bus message whose string content is the newly selected warehouse id.
/// </summary>
public class SelectedWarehouseChangedMessage : global::Mobile.Core.Bus.GenericTinyMessage<string>
{
    public SelectedWarehouseChangedMessage(object sender, string content) : base(sender, content)
    {
    }
}
