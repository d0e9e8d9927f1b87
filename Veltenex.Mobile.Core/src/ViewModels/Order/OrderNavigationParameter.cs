// Opens an order or quote: a historical one is read-only, a linked quote is shown from its order.
namespace Veltenex.Mobile.Core.ViewModels.Order;

public class OrderNavigationParameter
{
    public OrderNavigationParameter(Guid orderId, bool isHistorical = false)
    {
        OrderId = orderId;
        IsHistorical = isHistorical;
    }

    public Guid OrderId { get; }
    public bool IsHistorical { get; }
    public bool IsLinkedQuote { get; set; }
}
