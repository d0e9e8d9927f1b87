// Opens the item search of a purchase order: the lines of OrderId are offered, except the work order lines in ExcludeIds that the purchase order already holds.
namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

public class SearchItemForPoParameter
{
    public SearchItemForPoParameter(Guid? orderId, Guid[] excludeIds)
    {
        OrderId = orderId;
        ExcludeIds = excludeIds;
    }

    public Guid? OrderId { get; }
    public Guid[] ExcludeIds { get; }
}
