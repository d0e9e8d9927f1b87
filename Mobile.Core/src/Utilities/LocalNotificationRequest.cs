/*
 * Describes a local notification to schedule: its content in LocalScheduledNotification plus
 * Android and iOS options. Both option objects and most of their settings start with defaults, so
 * a caller can change single fields without building the objects first. The notification content
 * starts null and must be assigned.
 */
using System;

namespace Mobile.Core.Utilities
{
    public class LocalNotificationRequest
	{
        public LocalScheduledNotification LocalScheduledNotification { get; set; }

        public AndroidOptions AndroidOptions { get; set; } = new AndroidOptions ();

        public iOSOption iOSOption { get; set; } = new iOSOption ();
    }

    public class AndroidOptions
    {
        /// <summary>
        /// Requests that keep these defaults all use the same channel id and name.
        /// </summary>
        public string ChannelId { get; set; } = "com.sollevik.core.comon";

        public string ChannelName { get; set; } = "General";

        public bool AutoCancel { get; set; } = true;

        public string IconName { get; set; }

        public AndroidPriority AndroidPriority { get; set; } = AndroidPriority.Default;
        
        /// <summary>
        /// Off unless set, unlike AutoCancel, which defaults to true.
        /// </summary>
        public bool EnableVibration { get; set; }

        public NotificationActionFlag NotificationActionFlag { get; set; }

        /// <summary>
        /// Custom BroadcastClass name (i.e com.example.BroadClass)
        /// </summary>
        public string BroadcastClassName { get; set; }

        /// <summary>
        /// Custom Activity class name (i.e com.example.NewActivity)
        /// </summary>
        public string ActivityClassName { get; set; }

        /// <summary>
        /// If set, notifications can be canceled as a group
        /// </summary>
        public int? GroupId { get; set; }
    }

    public class iOSOption
    {
        public iOSPriority Priority { get; set; } = iOSPriority.Active;
    }

    public class LocalScheduledNotification
    {
        public int? Id { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public DateTime NotifyTime { get; set; }

        public string GroupName { get; set; }

        public int? NotificationType { get; set; }
    }
}
