/*
 * Adds a non-labor item line to an order or quote by reusing the detail edit screen in add mode.
 * The page parameter comes through the explicitly implemented IPageParameter<SearchAddDto>, which
 * supplies the order id and the search result. Loading fills the system, job and warehouse
 * pickers, then builds a new Detail from the search item and seeds the edit fields. The add
 * command runs the inherited save command. AddOrUpdate sends the line to the items manager, closes
 * the screen and publishes ItemsUpdatedMessage.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using System;
using System.Linq;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class AddNewItemViewModel : OrderItemDetailEditViewModel, IPageParameter<SearchAddDto>
{
    public AddNewItemViewModel()
    {
        AddToOrderCommand = new AsyncRelayCommand (AddToOrderAsync, CanSaveChanges);
    }

    #region OrderItemDetailEditView Overrides

    public override string Title => AppStrings.AddItemString;
    /// <summary>
    /// Param is implemented explicitly, so this class can only read it through a cast to the
    /// interface.
    /// </summary>
    public string AddToWorkOrderString => (this as IPageParameter<SearchAddDto>).Param.IsQuote ? AppStrings.AddtoQuoteString : AppStrings.AddtoOrderString;
    public IAsyncRelayCommand AddToOrderCommand { get; }
    SearchAddDto IPageParameter<SearchAddDto>.Param { get; set; }

    #endregion

    protected override OrderWarehousesInventoryParameter CreateOrderWarehousesInventoryParameter()
    {
        return new OrderWarehousesInventoryParameter(GetSelectedWarehouseId(), DetailItem.ItemNo);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await InitSystems();
        await InitJobs();
        await InitWarehouses();

        var paramItem = (this as IPageParameter<SearchAddDto>).Param;
        var searchItem = paramItem.SearchItem;

        DetailItem = new Detail()
        {
            ItemGuid = searchItem.Id,
            ItemNo = searchItem.ItemNo,
            Desc = searchItem.Description,
            Type = searchItem.Type.SearchTypeToString()
        };

        // A line that is only being added can't yet be linked to a purchase order, so that section
        // is hidden.
        ShouldDisplayLinkToPoSection = false;
        OnPropertyChanged(nameof(ShouldDisplayLinkToPoSection));

        IsStock = DetailItem.IsStock();
        OnPropertyChanged(nameof(IsStock));

        ItemNumberValue = DetailItem.ItemNo;
        DescriptionValue = DetailItem.Desc;

        PriceValue = searchItem.Retail;
        // The quantity starts at the item's minimum order quantity but never goes below 1:
        // MinordQty 0 gives 1, and 5 gives 5.
        QtyValue = Math.Max(searchItem.MinordQty, 1);

        // Runs after the price and quantity are seeded, so it works from those values.
        OnExtendedPriceChanged(true);
    }
    
    protected override async Task<Entities.System[]> GetSystems()
    {
        var systems = await SystemsManager.GetOrderSystems(CurrentOrderId());
        return systems.ToArray();
    }
    protected override Guid CurrentOrderId()
    {
        return (this as IPageParameter<SearchAddDto>).Param.OrderId;
    }

    protected override async Task AddOrUpdate()
    {
        // A plain item carries no components, so an empty array is passed.
        await ItemsManager.AddItemsDetailsAsync(CurrentOrderId(), DetailItem, Array.Empty<SearchItemComponentDTO>());
        GoBack();
        BusManager.Publish(new ItemsUpdatedMessage(this, AppStrings.ItemAdded));
    }

    protected override void UpdateSaveButtonState()
    {
        // Hook called by the base class. It refreshes the enabled state of AddToOrderCommand,
        // which CanSaveChanges decides.
        AddToOrderCommand.NotifyCanExecuteChanged();
    }

    private async Task AddToOrderAsync()
    {
        await SaveCommand.ExecuteAsync(null);
    }

    protected override bool CanSaveChanges()
    {
        // Adding is allowed only when both quantity and price hold values and there is no extended
        // price error.
        return !HasExtendedPriceError && QtyValue.HasResult && PriceValue.HasResult;
    }
    
    protected override bool ShouldTrackUnsavedChanges()
    {
        return false;
    }
}
