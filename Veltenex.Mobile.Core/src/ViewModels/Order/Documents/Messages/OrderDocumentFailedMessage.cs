/*
 * Bus message for a failed order document, sent with the item view model itself as sender.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages
{
    public class OrderDocumentFailedMessage : TinyMessageBase
    {
        public OrderDocumentFailedMessage(OrderDocumentItemViewModel orderDocumentItemViewModel) : base(
            orderDocumentItemViewModel)
        {
        }
    }
}
