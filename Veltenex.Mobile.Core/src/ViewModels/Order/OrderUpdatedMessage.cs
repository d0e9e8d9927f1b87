// An order changed; Content is its id.
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order;

public class OrderUpdatedMessage : GenericTinyMessage<Guid>
{
    public OrderUpdatedMessage(object sender, Guid orderId)
        : base(sender, orderId)
    {
    }
}
