/*
 * Adds a flat-rate item to an order or quote, together with any components the user selected.
 * Loading builds a six-entry price dropdown from the search item's flat-rate price fields and sets
 * the quantity to 1. On add, the dropdown's selected index picks the price and a new Detail is
 * built. That Detail goes to the items manager with every selected component. The screen then
 * closes and publishes ItemsUpdatedMessage, which makes the order items list reload.
 */
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Extensions;
using Veltenex.Mobile.Core.Resources;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd.Abstract;
using TinyIoC;


namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class AddNewFlatRateViewModel : BaseAddItemWithComponentsFeedViewModel
{
    [Inject] public IItemsManager ItemsManager { get; set; }

    [Inject]
    public ISmSessionStorage SmSessionStorage { get; set; }

    public string Title => AppStrings.AddFlatRateString;
    public string AddToWorkOrderString => Param.IsQuote ? AppStrings.AddtoQuoteString : AppStrings.AddtoOrderString;
    public string FlatRateQtyString => AppStrings.FlatRateQtyString;

    /// <summary>
    /// Backing field for the quantity input, which may hold no value when the input is empty.
    /// </summary>
    private OptionalResult<int> flatRateQtyValue;
    
    public OptionalResult<int> FlatRateQtyValue
    {
        get => flatRateQtyValue;
        set => SetProperty (ref flatRateQtyValue, value);
    }

    public string FlatRatePriceString => AppStrings.FlatRatePriceString;
    public DropdownItemsCollection FlatRatePriceDropdown { get; private set; }
    public string ItemNumber => Param.SearchItem.ItemNo;
    public string Description => Param.SearchItem.Description;
    public IAsyncRelayCommand AddToOrderCommand { get; }
    
    public bool ShouldDisplayPrices { get; private set; }

    public AddNewFlatRateViewModel()
    {
        FlatRatePriceDropdown = new DropdownItemsCollection();
        AddToOrderCommand = new AsyncRelayCommand (AddToOrderAsync);
        ShouldDisplayPrices = SmSessionStorage.DisplayPrices;
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync (null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        // The label text is only for display. The price is read back by position, not parsed from
        // the text, so this order must match the index switch in GetPriceByDropDownIndex.
        var frlPrices = new[] {
        $"Preferred Pricing 1:{Param.SearchItem.FrlPrcsa}",
        $"Preferred 1 Additional:{Param.SearchItem.FrlPrcsaa}",
        $"Primary Repair:{Param.SearchItem.FrlPrcpr}",
        $"Additional Repair:{Param.SearchItem.FrlPrcad}",
        $"After Hours Primary:{Param.SearchItem.FrlPrcot}",
        $"After Hours Additional:{Param.SearchItem.FrlPrcota}"
        };
        
        // The quantity starts at 1 and the first price entry is preselected.
        FlatRateQtyValue = 1;
        FlatRatePriceDropdown.TryInitWithSelectedValue(frlPrices, frlPrices[0]);
        OnPropertyChanged(nameof(FlatRatePriceDropdown));
    }

    private async Task AddToOrderAsync()
    {
        // An empty quantity is stored as 0, which makes Extended zero as well.
        var quantity = FlatRateQtyValue.HasResult ? FlatRateQtyValue.Result : 0;
        var price = GetPriceByDropDownIndex(FlatRatePriceDropdown.CurrentSelection);
        var detail = new Detail
        {
            ItemGuid = Param.SearchItem.Id,
            ItemNo = Param.SearchItem.ItemNo,
            Desc = Param.SearchItem.Description,
            Type = Param.SearchItem.Type.SearchTypeToString(),
            QtyOrd = quantity,
            Price = price,
            WhId = string.Empty,
            JobGuid = null,
            SystemId = null,
            Extended = price * quantity
        };
        // Only component rows marked IsSelected are sent, each carrying the quantity set by
        // SelectEntity.
        await ItemsManager.AddItemsDetailsAsync(Param.OrderId, detail, ItemsCollection.Where(item => item.IsSelected).Select(SelectEntity).ToArray());
        GoBack();
        // Published after GoBack. The order items list handles it by reloading and showing the
        // ItemAdded toast.
        BusManager.Publish(new ItemsUpdatedMessage(this, AppStrings.ItemAdded));
    }

    private SearchItemComponentDTO SelectEntity(ComponentItemViewModel item)
    {
        var component = item.Entity;
        // When a quantity was entered, it is written onto the entity that is returned; otherwise
        // the entity keeps its own quantity.
        if (item.Quantity.TryGetValue(out var quantity))
        {
            component.Quantity = quantity;
        }

        return component;
    }

    /// <summary>
    /// Maps a dropdown position back to the price field listed at that position in LoadDataAsync;
    /// any other index yields zero.
    /// </summary>
    private decimal GetPriceByDropDownIndex(int index) => index switch
    {
        0 => Param.SearchItem.FrlPrcsa,
        1 => Param.SearchItem.FrlPrcsaa,
        2 => Param.SearchItem.FrlPrcpr,
        3 => Param.SearchItem.FrlPrcad,
        4 => Param.SearchItem.FrlPrcot,
        5 => Param.SearchItem.FrlPrcota,
        _ => decimal.Zero
    };

    private async Task ShowMore(string details)
    {
        await TextModalSheet.ShowTextModalSheetAsync(details);
    }
}
