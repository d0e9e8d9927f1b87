/*
 * Carries a chosen system id to the edit view model, which ignores Guid.Empty and ids it cannot
 * find.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages
{
    public class OrderDocumentSystemLinkedMessage : TinyMessageBase
    {
        public Guid SystemId { get; }

        public OrderDocumentSystemLinkedMessage(object sender, Guid systemId) : base(sender)
        {
            SystemId = systemId;
        }
    }
}
