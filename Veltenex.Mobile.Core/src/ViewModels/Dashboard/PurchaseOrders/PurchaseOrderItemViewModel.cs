/*
 * Turns a purchase order wrapper into a list row with a formatted number, vendor, total and
 * status, and classifies its linked work orders. The constructor computes all of this once. Only
 * the expand toggle changes afterwards, and each toggle notifies the owning list through the
 * callback passed in.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;

public class PurchaseOrderItemViewModel : SMFeedItemViewModel
{
    private readonly Action ExpandedStatusChanged;
    public PurchaseOrderItemViewModel(PurchaseOrderWrapper purchaseOrderWrapper, Action expandedStatusChanged)
    {
        ExpandedStatusChanged = expandedStatusChanged;
        TinyIoCContainer.Current.BuildUp(this);

        PoId = purchaseOrderWrapper.Id;
        ItemId = purchaseOrderWrapper.Number.FormatAsPoNumber();
        VendorName = purchaseOrderWrapper.Vendor;
        // Two decimals with group separators per Constants.PaymentCulture, always prefixed by a
        // literal dollar sign whatever the culture.
        Total = "$" + purchaseOrderWrapper.Total.ToString("N2", Constants.PaymentCulture);
        Status = purchaseOrderWrapper.StatusDesc;

        ExpandCollapseLinkedOrdersCommand = new RelayCommand(ExpandCollapseLinkedOrders);

        SetLinkedOrdersAndCalculateState(purchaseOrderWrapper.WorkOrders);
    }

    // Data model
    public Guid PoId { get; }

    // Exposed properties
    public PurchaseOrderItemOrdersState OrdersState { get; private set; }
    public PoWorkOrder SingleOrder { get; private set; }
    public PoWorkOrder[] LinkedOrders { get; private set; }
    public string LinkedOrdersTitle { get; private set; }

    // Formatted properties
    public string ItemId { get; }
    public string VendorName { get; }
    public string Total { get; }
    public string Status { get; }
    public bool IsLinkedOrderStackExpanded { get; private set; }

    // Commands
    public IRelayCommand ExpandCollapseLinkedOrdersCommand { get; }

    // Commands' functions
    private void ExpandCollapseLinkedOrders()
    {
        // The flag is updated and announced before the callback runs. expandedStatusChanged must
        // be non-null, because it is invoked directly.
        IsLinkedOrderStackExpanded = !IsLinkedOrderStackExpanded;
        OnPropertyChanged(nameof(IsLinkedOrderStackExpanded));

        ExpandedStatusChanged();
    }

    private void SetLinkedOrdersAndCalculateState(PoWorkOrder[] linkedOrders)
    {
        LinkedOrders = linkedOrders;
        // workOrders must not be null, since Length is read directly. For example, 1 entry gives
        // One and 4 entries give Many.
        OrdersState = LinkedOrders.Length switch
        {
            0 => PurchaseOrderItemOrdersState.None,
            1 => PurchaseOrderItemOrdersState.One,
            _ => PurchaseOrderItemOrdersState.Many
        };
        OnPropertyChanged(nameof(LinkedOrders));
        OnPropertyChanged(nameof(OrdersState));

        switch (OrdersState)
        {
            case PurchaseOrderItemOrdersState.None:
                LinkedOrdersTitle = string.Empty;
                break;
            case PurchaseOrderItemOrdersState.One:
                // SingleOrder is set only in the One case and otherwise stays null.
                SingleOrder = LinkedOrders[0];
                // A null Company falls back to NumberTitle; an empty string does not.
                LinkedOrdersTitle = SingleOrder.Company ?? SingleOrder.NumberTitle;
                break;
            case PurchaseOrderItemOrdersState.Many:
                // Three linked orders read "3 " followed by AppStrings.OrdersString.
                LinkedOrdersTitle = $"{LinkedOrders.Length} {AppStrings.OrdersString}";
                break;
        }
    }
}
