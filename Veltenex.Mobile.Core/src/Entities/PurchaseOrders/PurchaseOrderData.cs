/*
 * Pairs a purchase order header with its line item array.
 */
namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class PurchaseOrderData
    {
        public PurchaseOrderHeader PoHdr { get; set; }

        public PurchaseOrderItem[] PoDets { get; set; }
    }
}
