/*
 * Immutable bus message that carries a sender, an order's Guid and a historical flag, all set once
 * in the constructor and exposed through get-only properties.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Summary;

public class OrderPendingLaborItemAddedMessage : global::Mobile.Core.Bus.ITinyMessage
{
    public OrderPendingLaborItemAddedMessage(object sender, Guid orderId, bool isHistorical)
    {
        Sender = sender;
        OrderId = orderId;
        IsHistorical = isHistorical;
    }
    
    public object Sender { get; }

    public Guid OrderId { get; }
    
    public bool IsHistorical { get; }
}
