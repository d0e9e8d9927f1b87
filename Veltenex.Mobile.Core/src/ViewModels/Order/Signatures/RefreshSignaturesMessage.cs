/*
 * Bus message with no payload; publishing it makes OrderSignaturesViewModel reload its signature
 * list.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Signatures;

public class RefreshSignaturesMessage : TinyMessageBase
{
    public RefreshSignaturesMessage(object sender) : base(sender)
    {
    }
}
