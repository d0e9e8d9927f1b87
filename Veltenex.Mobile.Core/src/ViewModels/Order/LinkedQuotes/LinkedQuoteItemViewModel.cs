/*
 * Wraps one work order as a row in the linked-quotes list. Each display property is recomputed
 * from the wrapped order every time it is read, and the price flag is fixed when the row is built.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;

public class LinkedQuoteItemViewModel : HomeItemViewModel
{
    private WorkOrder WorkOrder { get; set; }

    public Guid Id => WorkOrder.Id;

    public string CompanyName => WorkOrder.CompanyName;

    public string ItemId => WorkOrder.GetOrderNo();

    public string Address => WorkOrder.Address.GetFullAddress();

    public string Status => WorkOrder.Status;

    public string WorkTypeDesc => WorkOrder.GetWorkTypeWithFallback();

    public string DeptDesc => WorkOrder.DeptDesc;

    /// <summary>
    /// The subtotal is cast to decimal before it is formatted with its sign.
    /// </summary>
    public string SubTotal => ((decimal)WorkOrder.GetSubTotal()).GetAmountWithSign();

    public bool ShouldDisplayPrices { get; }

    public LinkedQuoteItemViewModel(WorkOrder workOrder, bool shouldDisplayPrices)
    {
        // BuildUp fills injected members before WorkOrder is set, so every getter depends on a
        // non-null work order being passed in.
        TinyIoCContainer.Current.BuildUp(this);
        WorkOrder = workOrder;
        ShouldDisplayPrices = shouldDisplayPrices;
    }
}
