// A work order line got linked to a purchase order, or unlinked when LinkedPo is null.
using Mobile.Core.Bus;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;

public class WorkOrderItemLinkedToPurchaseOrderMessage : TinyMessageBase
{
    public WorkOrderItemLinkedToPurchaseOrderMessage(Guid updatedEntityId, PurchaseOrder linkedPo, object sender)
        : base(sender)
    {
        UpdatedEntityId = updatedEntityId;
        LinkedPo = linkedPo;
    }

    public Guid UpdatedEntityId { get; }
    public PurchaseOrder LinkedPo { get; }
}
