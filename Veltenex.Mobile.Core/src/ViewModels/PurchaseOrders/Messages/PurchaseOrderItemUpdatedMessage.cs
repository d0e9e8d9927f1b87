// A purchase order line was edited; a null UpdatedItem means it was removed.
using Mobile.Core.Bus;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;

public class PurchaseOrderItemUpdatedMessage : TinyMessageBase
{
    public PurchaseOrderItemUpdatedMessage(Guid itemId, PoDetailBlueprint Item, object sender)
        : base(sender)
    {
        ItemId = itemId;
        UpdatedItem = Item;
    }

    public Guid ItemId { get; }
    public PoDetailBlueprint UpdatedItem { get; }
}
