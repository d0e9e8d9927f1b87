/*
 * Buckets a purchase order's linked work orders: none, exactly one, or several.
 */
namespace Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;

public enum PurchaseOrderItemOrdersState
{
    None,
    One,
    Many
}
