namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

/// <summary>
/// A work order line to put on a new or an existing purchase order.
/// </summary>
public class LinkItemToPoParameter : BasePoNavParameter
{
}
