/*
 * Bus message that carries an order document edit parameter along with the object that sent it.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages
{
    public class OrderDocumentEditRequestedMessage : TinyMessageBase
    {
        public OrderDocumentEditParameter Parameter { get; }

        public OrderDocumentEditRequestedMessage(object sender, OrderDocumentEditParameter parameter) : base(sender)
        {
            Parameter = parameter;
        }
    }
}
