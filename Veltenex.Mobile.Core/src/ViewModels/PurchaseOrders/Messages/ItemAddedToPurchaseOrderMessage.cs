// A line picked on the item search; CostData, when present, carries the vendor prices.
using Mobile.Core.Bus;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;

public class ItemAddedToPurchaseOrderMessage : TinyMessageBase
{
    public ItemAddedToPurchaseOrderMessage(PoDetailBlueprint item, SearchItemDTO costData, object sender)
        : base(sender)
    {
        Item = item;
        CostData = costData;
    }

    public PoDetailBlueprint Item { get; }
    public SearchItemDTO CostData { get; }
}
