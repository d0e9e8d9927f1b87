/*
 * Schedules local notifications with AlarmManager and later posts them through
 * NotificationManagerCompat. Notify checks permissions and gives the request an id from a database
 * counter if it has none. It then serializes the whole request into an intent for
 * ScheduledAlarmHandler and sets a wake-up alarm keyed by that id. When the alarm fires, the
 * handler deserializes the request and calls BuildNativeNotificationRequest, which builds the
 * notification, adds an optional tap action and group summary, posts it under the same id and
 * publishes a bus event. Cancelling rebuilds a matching PendingIntent from the id alone.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Java.Lang;
using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using Exception = System.Exception;

namespace Mobile.Core.Common.Droid.Utility;

public class LocalNotificationCenter : ILocalNotificationCenter
{
    /// <summary>
    /// Property injection fills BusManager and DBProxy from the current container, so both must be
    /// registered before this object is constructed.
    /// </summary>
    public LocalNotificationCenter()
    {
        TinyIoCContainer.Current.BuildUp(this);
    }

    /// <summary>
    /// Serializes id allocation in GetNotificationId for calls made on this instance.
    /// </summary>
    private object lockSync = new object();

    [Inject]
    public BusManager BusManager { get; set; }

    [Inject]
    public DatabaseProxy DBProxy { get; set; }

    /// <summary>
    /// Returns the id under which both the alarm and, later, the posted notification are
    /// registered; pass it to the cancel or clear methods.
    /// </summary>
    public int Notify(LocalNotificationRequest notification)
    {
        // Throws PermissionLocalNotificationException before anything is scheduled when app
        // notifications are off or the target channel is blocked.
        if (!AreNotificationsEnabled() || !IsChannelNotificationEnabled(notification.AndroidOptions))
        {
            throw new PermissionLocalNotificationException();
        }


        if (notification.AndroidOptions.IsNull())
        {
            throw new Exception("AndroidOption cannot be null");
        }

        if (notification.LocalScheduledNotification.IsNull())
        {
            throw new Exception("LocalSchedueledNotifcation cannot be null");
        }

        // Without an id, one is drawn from the persisted counter, so new ids keep increasing
        // across app restarts.
        if (!notification.LocalScheduledNotification.Id.HasValue)
        {
            int newNotificationId = GetNotificationId();
            notification.LocalScheduledNotification.Id = newNotificationId;
        }

        var intent = CreateIntent();
        // The full request, options included, travels in the alarm intent so the receiver can
        // rebuild it without other state.
        var serializedRequest = JsonConvert.SerializeObject(notification);
        intent.PutExtra(LocalNotificationExtraId.LOCALNOTIFICATIONREQUEST_ID, serializedRequest);

        // The id is the request code. With UpdateCurrent, a second Notify with the same id updates
        // the extras of the existing PendingIntent, and the alarm set with it replaces the earlier
        // one.
        var pendingIntent = PendingIntent.GetBroadcast(
            global::Android.App.Application.Context,
            notification.LocalScheduledNotification.Id.Value,
            intent,
            PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

        // The time becomes an offset from now that is added back to the Java clock below; for
        // example, a NotifyTime ten minutes ahead gives 600000. A time already past gives a
        // negative offset, so the trigger lies in the past and the alarm fires at once.
        long time = NotifyTimeInMilliseconds(notification.LocalScheduledNotification.NotifyTime);

        // Schedule alarm
        GetAlarmManager().Set(AlarmType.RtcWakeup, JavaSystem.CurrentTimeMillis() + time, pendingIntent);

        return notification.LocalScheduledNotification.Id.Value;
    }

    /// <summary>
    /// Alarm matching ignores extras, so an intent for the same receiver with the same request code
    /// is enough to identify the scheduled PendingIntent.
    /// </summary>
    public void CancelScheduledNotification(int notificationId)
    {
        var intent = CreateIntent();

        var pendingIntent = PendingIntent.GetBroadcast(global::Android.App.Application.Context, notificationId, intent,
            PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable);

        GetAlarmManager().Cancel(pendingIntent);
    }

    public void CancelScheduledNotification(List<int> notificationsIds)
    {
        foreach (var notificationsId in notificationsIds)
        {
            CancelScheduledNotification(notificationsId);
        }
    }

    /// <summary>
    /// Removes notifications already shown; it does not touch alarms that have not fired yet.
    /// </summary>
    public void ClearDisplayedNotification(List<int> notificationsIds)
    {
        var manager = GetNotificationManager();

        foreach (var notificationId in notificationsIds)
        {
            manager.Cancel(notificationId);
        }
    }

    private Intent CreateIntent()
    {
        return new Intent(global::Android.App.Application.Context, typeof(ScheduledAlarmHandler));
    }

    private NotificationManagerCompat GetNotificationManager()
    {
        return NotificationManagerCompat.From(global::Android.App.Application.Context);
    }

    private AlarmManager GetAlarmManager()
    {
        return global::Android.App.Application.Context.GetSystemService(Context.AlarmService) as AlarmManager;
    }

    /// <summary>
    /// ToUniversalTime treats a DateTime of Unspecified kind as local time. The cast truncates
    /// fractional milliseconds.
    /// </summary>
    private long NotifyTimeInMilliseconds(DateTime notifyTime)
    {
        var timeSpan = notifyTime.ToUniversalTime() - DateTime.UtcNow;

        return (long)timeSpan.TotalMilliseconds;
    }

    /// <summary>
    /// Runs when the alarm fires. It expects LocalScheduledNotification.Id to be set, because that
    /// id keys the tap PendingIntent and the posted notification.
    /// </summary>
    public void BuildNativeNotificationRequest(LocalNotificationRequest notificationRequest)
    {
        var context = global::Android.App.Application.Context;

        var localScheduledNotification = notificationRequest.LocalScheduledNotification;
        var androidOptions = notificationRequest.AndroidOptions;

        // Unknown icon names fall back to the application icon.
        int androidIconResourceId = GetIconResourceByName(context, androidOptions.IconName);
        string channelId = androidOptions.ChannelId;
        string channelName = androidOptions.ChannelName;
        var priority = GetPriority(androidOptions.AndroidPriority);

        var builder = NotificationUtility.CreateNotificationBuilder(context, channelId, channelName, priority, androidOptions.EnableVibration);
        builder = builder
            .SetContentTitle(localScheduledNotification.Title)
            .SetContentText(localScheduledNotification.Text)
            .SetSmallIcon(androidIconResourceId)
            .SetAutoCancel(androidOptions.AutoCancel);

        if (!localScheduledNotification.GroupName.IsEmpty())
        {
            builder.SetGroup(localScheduledNotification.GroupName);
        }

        // When both class names are set, the activity wins; with neither, tapping the notification
        // opens nothing.
        if (!androidOptions.ActivityClassName.IsEmpty())
        {
            var activityType = ReflectionUtility.GetAssemblyType(androidOptions.ActivityClassName);

            var intent = new Intent(context, activityType);

            // Only the scheduled notification is passed to the tap target, not the Android
            // options.
            var serializedRequest = JsonConvert.SerializeObject(localScheduledNotification);

            intent.PutExtra(LocalNotificationExtraId.LOCALNOTIFICATIONMESSAGE_ID, serializedRequest);
            // SingleTop reuses the activity at the top of the stack. Any other
            // value clears the activities above the target.
            intent.AddFlags(androidOptions.NotificationActionFlag ==
                            NotificationActionFlag.SingleTop
                ? ActivityFlags.SingleTop
                : ActivityFlags.ClearTop);

            // OneShot lets the tap fire once, and using the id as request code keeps each
            // notification's intent separate.
            var pendingIntent = PendingIntent.GetActivity(context, localScheduledNotification.Id.Value, intent,
                PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

            builder.SetContentIntent(pendingIntent);
        }
        else if (!androidOptions.BroadcastClassName.IsEmpty())
        {
            var broadcastReceiverType = ReflectionUtility.GetAssemblyType(androidOptions.BroadcastClassName);

            var intent = new Intent(context, broadcastReceiverType);

            var serializedRequest = JsonConvert.SerializeObject(localScheduledNotification);

            intent.PutExtra(LocalNotificationExtraId.LOCALNOTIFICATIONMESSAGE_ID, serializedRequest);

            var pendingIntent = PendingIntent.GetBroadcast(context, localScheduledNotification.Id.Value, intent,
                PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

            builder.SetContentIntent(pendingIntent);
        }

        var manager = GetNotificationManager();
        // The notification is posted under the scheduled id, so ClearDisplayedNotification takes
        // the same id that Notify returned.
        manager.Notify(notificationRequest.LocalScheduledNotification.Id.Value, builder.Build());

        if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
        {
            // A summary is posted only on Android 7.0 and later, and only when both GroupId and
            // GroupName are set. GroupId is the summary's own notification id, so posting it again
            // replaces the earlier summary.
            if (androidOptions.GroupId.HasValue && !localScheduledNotification.GroupName.IsEmpty())
            {
                var groupBuilder = NotificationUtility.CreateNotificationBuilder(context, channelId, channelName, priority,
                    androidOptions.EnableVibration);

                groupBuilder
                    .SetSmallIcon(androidIconResourceId)
                    .SetGroup(localScheduledNotification.GroupName)
                    .SetGroupSummary(true);

                manager.Notify(androidOptions.GroupId.Value, groupBuilder.Build());
            }
        }

        // Subscribers hear of the notification only after it has been posted.
        BusManager.Publish(new LocalNotificationReceivedEvent(this, notificationRequest.LocalScheduledNotification));
    }

    /// <summary>
    /// Keeps a single-row counter. The first call inserts a new LocalNotification and returns its
    /// initial NotificationId; each later call increments that row, saves it and returns the new
    /// value.
    /// </summary>
    private int GetNotificationId()
    {
        lock (lockSync)
        {
            // Create table if not exists
            DBProxy.CreateTable<LocalNotification>();

            var allNotification = DBProxy.All<LocalNotification>();

            LocalNotification notification = null;

            if (!allNotification.Any())
            {
                notification = new LocalNotification();
                DBProxy.Insert(notification);
            }
            else
            {
                notification = allNotification.First();
                notification.NotificationId += 1;

                DBProxy.Update(notification);
            }

            return notification.NotificationId;
        }
    }

    private int GetIconResourceByName(Context context, string name)
    {
        // GetIdentifier returns 0 when no drawable has that name.
        var resourceId = context.Resources.GetIdentifier(name, "drawable", global::Android.App.Application.Context.PackageName);
        if (resourceId == 0)
        {
            return global::Android.App.Application.Context.ApplicationInfo.Icon;
        }

        return resourceId;
    }

    /// <summary>
    /// Any value not listed maps to Default.
    /// </summary>
    private NotificationImportance GetPriority(Utilities.AndroidPriority priority)
    {
        switch (priority)
        {
            case Utilities.AndroidPriority.Min:
                return NotificationImportance.Min;
            case Utilities.AndroidPriority.Low:
                return NotificationImportance.Low;
            case Utilities.AndroidPriority.Max:
                return NotificationImportance.Max;
            case Utilities.AndroidPriority.High:
                return NotificationImportance.High;
            default:
                return NotificationImportance.Default;
        }
    }

    public bool AreNotificationsEnabled()
    {
        return GetNotificationManager().AreNotificationsEnabled();
    }

    /// <summary>
    /// Throws on an empty ChannelId. On Android 8.0 and later, a channel that has not been created
    /// yet counts as enabled, and only importance None counts as blocked. Older versions always
    /// report true.
    /// </summary>
    public bool IsChannelNotificationEnabled(AndroidOptions androidOptions)
    {
        if (androidOptions.ChannelId.IsEmpty())
        {
            throw new PermissionLocalNotificationException("ChannelId is empty");
        }

        var manager = GetNotificationManager();

        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            var channel = manager.GetNotificationChannel(androidOptions.ChannelId);

            return channel == null || channel.Importance != NotificationImportance.None;
        }

        return true;

    }
}
