/*
 * A bus message with no payload; the forms list reloads its forms when it receives one.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms;

public class RefreshFormsMessage : TinyMessageBase
{
    public RefreshFormsMessage(object sender) : base(sender)
    {
    }
}
