/*
 * Screen model for adding a template item, with selectable components, to a work order.
 * Initialization runs the load command, and after the base load that sets the template quantity to
 * 1. The add command builds one Detail line for the template and converts each selected component
 * row through SelectEntity. It hands both to ItemsManager.AddItemsDetailsAsync under
 * Param.OrderId. The template's ComponentCalculation setting decides whether the price sits on the
 * template line or on its components. Only after the save completes does the screen go back and
 * publish ItemsUpdatedMessage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class AddNewTemplateViewModel : BaseAddItemWithComponentsFeedViewModel
{
    #region Private fields
    private OptionalResult<int> templateQtyValue;
    #endregion

    #region Injected properties
    [Inject]
    public IItemsManager ItemsManager { get; set; }
    #endregion

    #region Public properties
    public string Title => AppStrings.AddTemplateString;

    /// <summary>
    /// The button label depends on whether the parent order is a quote.
    /// </summary>
    public string AddToWorkOrderString => Param.IsQuote 
        ? AppStrings.AddtoQuoteString
        : AppStrings.AddtoOrderString;

    public string TemplateQtyString => AppStrings.TemplateQtyString;
    public OptionalResult<int>  TemplateQtyValue
    {
        get => templateQtyValue;
        set => SetProperty(ref templateQtyValue, value);
    }

    public string ItemNumber => Param.SearchItem.ItemNo;
    public string Description => Param.SearchItem.Description;
    public string ComponentsTitleString => AppStrings.IncludeComponents;

    public IAsyncRelayCommand AddToQuoteCommand { get; }
    #endregion

    #region Constructors
    public AddNewTemplateViewModel()
    {
        AddToQuoteCommand = new AsyncRelayCommand(AddToQuoteAsync);
    }
    #endregion

    #region Overriden methods
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(System.Threading.CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        // Resets the template quantity to 1 on every data load, overwriting any earlier entry.
        TemplateQtyValue = 1;
    }
    #endregion

    #region Methods
    private async Task AddToQuoteAsync()
    {
        // An empty quantity entry becomes 0, so the line is still added, with zero quantity and
        // zero extended price.
        var qty = TemplateQtyValue.HasResult ? TemplateQtyValue.Result : 0;

        var template = Param.SearchItem;
        // With UseComponentsPrice the template line carries no price, and the cost comes only from
        // the components priced in SelectEntity. Otherwise it uses Retail: for example, Retail 25
        // and qty 3 give Extended 75.
        var price = template.ComponentCalculation == ComponentCalculationType.UseComponentsPrice
            ? decimal.Zero
            : template.Retail;
        var entity = new Detail
        {
            ItemGuid = template.Id,
            ItemNo = template.ItemNo,
            Desc = template.Description,
            Type = template.Type.SearchTypeToString(),
            QtyOrd = qty,
            WhId = string.Empty,
            JobGuid = null,
            SystemId = null,
            Price = price,
            Extended = price * qty,
        };

        // Only rows the user ticked are sent as components.
        await ItemsManager.AddItemsDetailsAsync(Param.OrderId, entity, ItemsCollection
            .Where(item => item.IsSelected)
            .Select(SelectEntity)
            .ToArray());

        // Navigation and the message come only after the save's await finishes; an exception from
        // the save propagates before either runs.
        GoBack();
        BusManager.Publish(new ItemsUpdatedMessage(this, AppStrings.ItemAdded));
    }

    /// <summary>
    /// Applies the row's edited quantity when one is set; otherwise it keeps the entity's own
    /// quantity. Prices follow the template setting. UseComponentsPrice recomputes ExtendedPrice,
    /// so quantity 2 at price 10 gives 20. UseTemplatePrice zeroes both price fields, so the
    /// component adds nothing. Any other setting leaves the prices as received.
    /// </summary>
    private SearchItemComponentDTO SelectEntity(ComponentItemViewModel item)
    {
        var entity = item.Entity;
        if (item.Quantity.TryGetValue(out var quantity))
        {
            entity.Quantity = quantity;
        }

        switch (Param.SearchItem.ComponentCalculation)
        {
            case ComponentCalculationType.UseComponentsPrice:
                entity.ExtendedPrice = entity.Quantity * entity.Price;
                break;
            case ComponentCalculationType.UseTemplatePrice:
                entity.Price = entity.ExtendedPrice = 0;
                break;
        }

        return entity;
    }
    #endregion
}
