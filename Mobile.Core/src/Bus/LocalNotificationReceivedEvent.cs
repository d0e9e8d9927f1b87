/*
 * A bus message whose content is the received LocalScheduledNotification, passed through unchanged
 * from the constructor.
 */
using Mobile.Core.Utilities;

namespace Mobile.Core.Bus
{
    public class LocalNotificationReceivedEvent : GenericTinyMessage<LocalScheduledNotification>
    {
        public LocalNotificationReceivedEvent(object sender, LocalScheduledNotification notification)
            : base(sender, notification)
        { }
    }
}
