/*
 * Bus message announcing a note change; it carries the sender and the toast text shown after
 * reloading.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Notes;

public class OrderNotesUpdatedMessage : ITinyMessage
{
    public object Sender { get; }

    public string UpdateMessage { get; }

    public OrderNotesUpdatedMessage(object sender, string updateMessage)
    {
        Sender = sender;
        UpdateMessage = updateMessage;
    }
}
