namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Purchase order status; Mobile and Selectable flags as for order statuses.
/// </summary>
public class PurchaseOrderSts : OrdSts
{
    public bool IsMobilePurchaseOrderStatus()
    {
        return Mobile == "Y";
    }
}
