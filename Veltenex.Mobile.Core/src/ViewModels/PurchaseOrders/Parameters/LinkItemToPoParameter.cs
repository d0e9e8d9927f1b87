// A work order line to put on a new or an existing purchase order.
namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

public class LinkItemToPoParameter : BasePoNavParameter
{
}
