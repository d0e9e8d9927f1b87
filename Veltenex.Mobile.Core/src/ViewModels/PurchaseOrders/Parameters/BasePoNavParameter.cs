/*
 * Navigation payloads for purchase-order screens: an optional work order id, an item blueprint, a
 * required back-navigation flag.
 */
namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

public class BasePoNavParameter
{
    public Guid? WorkOrderId { get; init; }

    public PoDetailBlueprint PoItem { get; init; }
}

public class CreateNewPoParameter : BasePoNavParameter
{
    public required bool ShouldUseBackNavigation { get; init; }
}

public class EditPoItemNavParameter
{
    public required PoDetailBlueprint PoItem { get; init; }
}
