/*
 * Payload-free bus message carrying only its sender, signalling a schedule update.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class ScheduleUpdatedMessage : TinyMessageBase
{
    public ScheduleUpdatedMessage(object sender)
        : base(sender)
    {
    }
}
