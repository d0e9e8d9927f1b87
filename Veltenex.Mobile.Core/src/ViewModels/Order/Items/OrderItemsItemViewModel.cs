/*
 * Wraps one order line (a Detail) for the order items list. It turns the line's stored numbers
 * into display strings and exposes the raw values that the list sorts by. Labor lines show
 * billable duration where other lines show the ordered quantity.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items;

public class OrderItemsItemViewModel : SMFeedItemViewModel
{
    public OrderItemsItemViewModel(Detail item, bool shouldDisplayPrices)
    {
        DetailsEntity = item;
        DisplayPrice = shouldDisplayPrices;
    }

    public Detail DetailsEntity { get; }
    public bool DisplayPrice { get; }
    public Guid Id => DetailsEntity.Id;
    public string Title => DetailsEntity.ItemNo;
    public bool ShouldDisplayPoLinkLabel => DetailsEntity.PoHdrGuid.HasValue;
    public string PoLinkLabel => string.Format(AppStrings.ItemLinkedToPoPattern, DetailsEntity.PoNo.FormatAsPoNumber());
    public string Description => DetailsEntity.Desc;
    
    /// <summary>
    /// Labor lines sort by billable duration and all other lines by ordered quantity, so the
    /// Quantity sort mixes both units in one ordering.
    /// </summary>
    public double QuantityOrDurationForSorting => DetailsEntity.IsLabor()
        ? DetailsEntity.BillableDuration
        : DetailsEntity.QtyOrd;
    public string QuantityString { 
        get
        {
            if (!DetailsEntity.IsLabor())
            {
                // Whole quantities show no decimals, and fractions keep up to five places with
                // trailing zeros dropped, so 2 shows as 2 and 2.50 as 2.5.
                return string.Format(AppStrings.OrderItemsQuantityString, DetailsEntity.QtyOrd.ToString("#,0.#####", Constants.PaymentCulture));
            }
            return $"{AppStrings.Duration}: {DetailsEntity.BillableDuration:N0}";
        }
    }
    
    public decimal PriceDouble => DetailsEntity.Price;
    
    public string Price { 
        get
        {
            // Whole prices drop their decimals, so 12 shows as 12 while 12.5 shows as 12.50.
            return string.Format(AppStrings.OrderItemsPriceString, DetailsEntity.Price.ToString(DetailsEntity.Price % 1 == 0 ? "N0" : "N2"));
        }
    }
    
    public decimal ExtendedPriceDouble => DetailsEntity.Extended;
    /// <summary>
    /// The custom format always shows two decimals and puts the minus sign before the dollar sign,
    /// so -5 shows as -$5.00.
    /// </summary>
    public string ExtendedPrice => DetailsEntity.Extended.ToString("$#,##0.00;-$#,##0.00");

    /// <summary>
    /// Set by the owning list after each load or sort, so that only the final row holds true.
    /// </summary>
    public bool IsLast { get; set; }
}
