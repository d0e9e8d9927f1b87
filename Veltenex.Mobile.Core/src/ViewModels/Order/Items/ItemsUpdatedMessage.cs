/*
 * Bus message for item updates that carries an optional text; the constructor taking only the
 * sender leaves Message null.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items;

public class ItemsUpdatedMessage : TinyMessageBase
{
    public string Message { get; }

    public ItemsUpdatedMessage(object sender, string message) : base(sender)
    {
        Message = message;
    }

    public ItemsUpdatedMessage(object sender) : base(sender)
    {
        Message = null;
    }
}
