using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order;

/// <summary>
/// An order changed; Content is its id.
/// </summary>
public class OrderUpdatedMessage : GenericTinyMessage<Guid>
{
    public OrderUpdatedMessage(object sender, Guid orderId)
        : base(sender, orderId)
    {
    }
}
