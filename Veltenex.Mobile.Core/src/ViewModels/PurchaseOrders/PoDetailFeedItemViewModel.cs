/*
 * Wraps one PoDetailBlueprint as a row in the purchase order item list. The quantity is held apart
 * from the wrapped entity, and every set calls the owner's callback so it can recalculate totals.
 * Extended is quantity times price, and GetItemSnapshot returns a copy of the entity carrying the
 * current quantity and extended value.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

public class PoDetailFeedItemViewModel : SMFeedItemViewModel
{
    private readonly Action QuantityUpdatedAction;
    private readonly PoDetailBlueprint Entity;
    private OptionalResult<decimal> Qty;

    public PoDetailFeedItemViewModel(PoDetailBlueprint entity, Func<string, Task> showMoreAction, Action quantityUpdatedAction, bool displayNewLabel)
    {
        // Fills the injected properties of this instance, because rows are created with new
        // instead of being resolved from the container.
        TinyIoCContainer.Current.BuildUp(this);

        QuantityUpdatedAction = quantityUpdatedAction;

        DisplayNewLabel = displayNewLabel;

        Entity = entity;

        // Assigning through the property runs the quantity callback already during construction.
        Quantity = Entity.Qty;

        ShowMoreCommand = new AsyncRelayCommand(() => showMoreAction.Invoke(Entity.Desc));
    }

    public Guid ItemId => Entity.Id;

    public string NewLabelText => AppStrings.New;

    public bool DisplayNewLabel { get; }

    public string ItemNumber => Entity.ItemNo;

    public string Desсription => Entity.Desc;

    /// <summary>
    /// N2 uses the current culture, so a price of 1234.5 shows as "$1,234.50" under an English
    /// culture.
    /// </summary>
    public string Amount => $"${Entity.Price:N2}";

    /// <summary>
    /// An empty quantity counts as 0; for example, a quantity of 3 at a price of 2.50 gives 7.50.
    /// </summary>
    public decimal Extended => RealQuantity * Entity.Price;

    public string MoreButtonTitle => AppStrings.More;

    public string QuantityString => AppStrings.Qty;

    public OptionalResult<decimal> Quantity
    {
        get => Qty;
        set
        {
            Qty = value;
            QuantityUpdatedAction.Invoke();
        }
    }

    public IAsyncRelayCommand ShowMoreCommand { get; set; }

    /// <summary>
    /// The with expression copies the record with Qty and Extended replaced and leaves Entity
    /// itself unchanged.
    /// </summary>
    public PoDetailBlueprint GetItemSnapshot() => Entity with
    {
        Qty = RealQuantity,
        Extended = Extended,
    };

    private decimal RealQuantity => Quantity.TryGetValue(out var qty) ? qty : decimal.Zero;
}
