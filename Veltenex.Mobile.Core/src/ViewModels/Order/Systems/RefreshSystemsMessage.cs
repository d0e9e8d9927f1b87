/*
 * Bus message with only a sender, published after system changes so that subscribed lists reload.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Systems;

public class RefreshSystemsMessage : TinyMessageBase
{
    public RefreshSystemsMessage(object sender) : base(sender)
    {
    }
}
