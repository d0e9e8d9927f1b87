/*
 * Bus message published after a stored-card payment succeeds; it carries only the sender.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;

public class OrderSuccessfulPaymentMessage : TinyMessageBase
{
    public OrderSuccessfulPaymentMessage(object sender)
        : base(sender)
    {
    }
}
