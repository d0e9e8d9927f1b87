// Purchase order status; Mobile and Selectable flags as for order statuses.
namespace Veltenex.Mobile.Core.Entities;

public class PurchaseOrderSts : OrdSts
{
    public bool IsMobilePurchaseOrderStatus()
    {
        return Mobile == "Y";
    }
}
