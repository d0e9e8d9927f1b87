/*
 * Bus message with no payload, so receivers can only act on its type and sender.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages
{
    public class OrderDocumentsRefreshMessage : TinyMessageBase
    {
        public OrderDocumentsRefreshMessage(object sender) : base(sender)
        {
        }
    }
}
