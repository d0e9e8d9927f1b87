/*
 * Shows the lines of one order and lets the user sort them, open one for editing, delete one or
 * start adding a new one. Lines are loaded from the items manager into ItemsCollection. Both a
 * reload and every sort rewrite each row's IsLast flag. Items added on other screens come back
 * through an ItemsUpdatedMessage on the bus, which triggers a reload and a toast. Completed or
 * historical orders are read-only here, so selecting or removing a line does nothing for them.
 */
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Veltenex.Mobile.Core.Resources;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items;

public class OrderItemsViewModel : BaseOrderHeaderFeedViewModel<OrderItemsItemViewModel>
{
    [Inject]
    public IItemsManager ItemsManager { get; set; }
    [Inject]
    public IDialog Dialog { get; set; }
    [Inject]
    public ISmSessionStorage SmSessionStorage { get; set; }

    public override string EmptyViewTitle => AppStrings.NoItemsTitle;
    /// <summary>
    /// The hint to add items is left out for completed or historical orders, because items can't be
    /// added to them from here.
    /// </summary>
    public override string EmptyViewDescription => IsOrderCompleted || IsHistorical ? string.Empty : AppStrings.NoItemsDefaultDescription;
    public override OrderActionType PageActionType => OrderActionType.Items;

    /// <summary>
    /// Read once at construction. It decides whether row view models show prices and whether the
    /// two price sort options exist.
    /// </summary>
    private readonly bool ShouldDisplayPrices;
    public IAsyncRelayCommand SortOrderChanged { get; }

    public IRelayCommand AddNewItemCommand { get; }
    public IAsyncRelayCommand<OrderItemsItemViewModel> RemoveItemCommand { get; }
    public OrderItemsSortItemViewModel SelectedSortItem { get; set; }

    /// <summary>
    /// SelectedSortItem stays null until a sort is chosen, so until then the title falls back to
    /// the Sort By text.
    /// </summary>
    public string SelectedSortTitle => SelectedSortItem?.Title ?? AppStrings.SortBy;

    /// <summary>
    /// True after any non-default sort, and cleared again when the Default option reloads the
    /// manager's order.
    /// </summary>
    public bool IsSortingApplied { get; set; }

    public List<OrderItemsSortItemViewModel> SortItems { get; } = new List<OrderItemsSortItemViewModel>();

    public OrderItemsViewModel()
    {
        Title = AppStrings.Items;
        SortOrderChanged = new AsyncRelayCommand<OrderItemsSortItemViewModel>(SortOrderChangedAsync);
        RemoveItemCommand = new AsyncRelayCommand<OrderItemsItemViewModel>(RemoveItemAsync);
        AddNewItemCommand = new RelayCommand(AddNewItemAsync);
        // This must be set before InitSortItems runs, because InitSortItems reads it to decide
        // whether to add the price sorts.
        ShouldDisplayPrices = SmSessionStorage.DisplayPrices;
        InitSortItems();
        // Add screens publish ItemsUpdatedMessage after saving, and this subscription keeps the
        // list current when the user comes back.
        BusManager.Subscribe<ItemsUpdatedMessage>(this, OnItemsUpdated);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override string GetKebabMenuTitle()
    {
        return AppStrings.Items;
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await PopulateListOfItems();
    }

    protected override async Task OnItemSelectedAsync(OrderItemsItemViewModel item)
    {
        if (IsOrderCompleted || IsHistorical)
        {
            return;
        }
        
        await base.OnItemSelectedAsync(item);
        WorkOrderItemsDetailsParameter param = new WorkOrderItemsDetailsParameter()
        {
            WorkOrderId = Param.OrderId,
            DetailsId = item.Id,
        };
        // Labor lines and other lines open different editor routes. Both routes get the order id
        // and the line id so the editor can load the existing detail.
        NavigateTo(param, item.DetailsEntity.IsLabor() ? NavigationRoutes.AlreadyExistingLabor : NavigationRoutes.AlreadyExistingItem);
    }

    private void OnItemsUpdated(ItemsUpdatedMessage obj)
    {
        // The message text becomes the toast; RefreshWithToast skips the toast when the text is
        // null.
        RefreshWithToast(obj.Message);
    }

    private async Task PopulateListOfItems()
    {
        ItemsCollection.Clear();
        var orderItems = await ItemsManager.GetItemsAsync(Param.OrderId);
        // A null result from the manager leaves the list empty instead of failing. With three
        // items, only index 2 gets IsLast, because 2 + 1 == 3.
        ItemsCollection.ReplaceWith(orderItems?.Select((item, i) =>
        {
            var isLast = i + 1 == orderItems.Count;
            return new OrderItemsItemViewModel(item, ShouldDisplayPrices) {IsLast = isLast};
        }) ?? Array.Empty<OrderItemsItemViewModel>());
    }

    private void AddNewItemAsync()
    {
        NavigateTo(Param.OrderId, NavigationRoutes.SearchForItems);
    }

    private async Task RemoveItemAsync(OrderItemsItemViewModel item)
    {
        if (IsOrderCompleted || IsHistorical)
        {
            return;
        }
        
        // Deleting takes two steps: first choosing Delete on the action sheet, then confirming a
        // destructive dialog. Dismissing either one, or picking another action, leaves the line
        // untouched.
        var optionalResult = await ModalActionSheetService.ShowOrderItemsDeleteActionSheetAsync(item.Title);
        if (!optionalResult.TryGetValue(out var result))
        {
            return;
        }
        if (result != OrderItemsActionType.Delete)
        {
            return;
        }

        var dialogResult = await Dialog.WithDestructiveActionAsync(AppStrings.DeleteItem, AppStrings.DeleteItemConfirmationMessage, AppStrings.Delete, AppStrings.CancelButtonTitle);
        if (dialogResult != DialogResult.Ok)
        {
            return;
        }
        // After the removal the list is reloaded from the manager rather than the row being
        // removed locally.
        await ItemsManager.RemoveDetailItemAsync(Param.OrderId, item.Id);
        RefreshWithToast(AppStrings.ItemDeleted);
    }

    private void RefreshWithToast(string message)
    {
        // The reload is started through RunAsync and not awaited, so the toast can appear while
        // the items are still loading.
        PopulateListOfItems().RunAsync();
        if (message != null)
        {
            Toast.ShowToast(message);
        }
    }

    private void UpdateSortOrder(IEnumerable<OrderItemsItemViewModel> orderedCollection)
    {
        // Swaps every row in place for the sorted sequence, keeping the same collection instance
        // that the view is bound to.
        ItemsCollection.ReplaceRange(orderedCollection, 0, ItemsCollection.Count);
        var orderedItems = ItemsCollection;
        // Rows have moved, so IsLast is recomputed for all of them; the old last row may now sit
        // in the middle.
        for (var i = 0; i < orderedItems.Count; i++)
        {
           orderedItems[i].IsLast = i == orderedItems.Count - 1;
        }
        IsSortingApplied = true;
        OnPropertyChanged(nameof(IsSortingApplied));
    }

    private async Task SortOrderChangedAsync(OrderItemsSortItemViewModel item)
    {
        SelectedSortItem = item;
        OnPropertyChanged(nameof(SelectedSortTitle));
        
        // Every sort is ascending. Default has no key to sort by, so it restores the manager's
        // order by reloading.
        switch (item.Order)
        {
            case OrderItemsSortOrder.ItemNumber:
                UpdateSortOrder(ItemsCollection.OrderBy(c => c.Title));
                break;
            case OrderItemsSortOrder.Description:
                UpdateSortOrder(ItemsCollection.OrderBy(c => c.Description));
                break;
            case OrderItemsSortOrder.Quantity:
                UpdateSortOrder(ItemsCollection.OrderBy(c => c.QuantityOrDurationForSorting));
                break;
            case OrderItemsSortOrder.Price:
                UpdateSortOrder(ItemsCollection.OrderBy(c => c.PriceDouble));
                break;
            case OrderItemsSortOrder.ExtendedPrice:
                UpdateSortOrder(ItemsCollection.OrderBy(c => c.ExtendedPriceDouble));
                break;
            case OrderItemsSortOrder.Default:
                ItemsCollection.Clear();
                await PopulateListOfItems();
                IsSortingApplied = false;
                OnPropertyChanged(nameof(IsSortingApplied));
                break;
        }
    }

    void InitSortItems()
    {
        List<OrderItemsSortItemViewModel> sortItems = new List<OrderItemsSortItemViewModel>
        {
            new OrderItemsSortItemViewModel
            {
                Title = AppStrings.ItemNumber,
                Order = OrderItemsSortOrder.ItemNumber,
            },
            new OrderItemsSortItemViewModel
            {
                Title = AppStrings.Description,
                Order = OrderItemsSortOrder.Description,
            },
            new OrderItemsSortItemViewModel
            {
                Title = AppStrings.Quantity + "/" +  AppStrings.Duration,
                Order = OrderItemsSortOrder.Quantity,
            },
            new OrderItemsSortItemViewModel
            {
                Title = AppStrings.SortBy,
                Order = OrderItemsSortOrder.Default,
            },
        };  
        
        if (ShouldDisplayPrices)
        {
            var price = new OrderItemsSortItemViewModel()
            {
                Title = AppStrings.Price,
                Order = OrderItemsSortOrder.Price,
            };
            
            var extendedPrice = new OrderItemsSortItemViewModel()
            {
                Title = AppStrings.ExtendedPrice,
                Order = OrderItemsSortOrder.ExtendedPrice,
            };
            
            // Each insert goes just before the final entry, which keeps Sort By (Default) last.
            // The list [Item number, Description, Quantity/Duration, Sort By] becomes [..., Price,
            // Sort By] and then [..., Price, Extended price, Sort By].
            sortItems.Insert(sortItems.Count - 1, price);
            sortItems.Insert(sortItems.Count - 1, extendedPrice);
        }
        
        SortItems.AddRange(sortItems);
    }
}

/// <summary>
/// Navigation payload that names the order and the existing line to open in an editor.
/// </summary>
public class WorkOrderItemsDetailsParameter
{
    public Guid WorkOrderId { get; set; }
    public Guid DetailsId { get; set; }
}
