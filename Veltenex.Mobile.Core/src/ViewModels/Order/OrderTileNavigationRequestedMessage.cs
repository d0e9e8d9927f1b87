// A child page of an order asks the order summary to open another tile's page.
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order;

public class OrderTileNavigationRequestedMessage : TinyMessageBase
{
    public OrderTileNavigationRequestedMessage(object sender, Guid orderId, bool isHistorical, OrderActionType orderActionType)
        : base(sender)
    {
        OrderId = orderId;
        IsHistorical = isHistorical;
        OrderActionType = orderActionType;
    }

    public Guid OrderId { get; }
    public bool IsHistorical { get; }
    public OrderActionType OrderActionType { get; }
}
