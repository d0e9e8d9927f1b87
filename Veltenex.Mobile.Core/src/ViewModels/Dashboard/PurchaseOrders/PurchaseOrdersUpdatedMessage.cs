/*
 * Payload-free bus message; PurchaseOrdersViewModel reloads its list whenever one arrives.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;

public class PurchaseOrdersUpdatedMessage : TinyMessageBase
{
    public PurchaseOrdersUpdatedMessage(object sender)
        : base(sender)
    {
    }
}
