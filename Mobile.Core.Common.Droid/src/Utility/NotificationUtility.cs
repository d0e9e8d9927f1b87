/*
 * Creates notification builders bound to a channel. On Android 8.0 and later the channel is
 * registered with the given importance and optional vibration before the builder is made; older
 * versions just pass the id through.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;

namespace Mobile.Core.Common.Droid.Utility;

public static class NotificationUtility
{
    public static NotificationCompat.Builder CreateNotificationBuilder(Context context, string channelAppId, string channelName, NotificationImportance notificationImportance, bool enableVibration)
    {
        var channelId = Build.VERSION.SdkInt >= BuildVersionCodes.O ? CreateNotificationChannel(context, channelAppId, channelName, notificationImportance, enableVibration) : channelAppId;
        var builder = new NotificationCompat.Builder(context, channelId);

        return builder;
    }

    private static string CreateNotificationChannel(Context context, string channelAppId, string channelName, NotificationImportance notificationImportance, bool enableVibration)
    {

        // Registering an id that already exists keeps that channel's existing importance and
        // vibration on the device, so changing these arguments later has no effect for that id.
        var channel = new NotificationChannel(channelAppId, channelName, notificationImportance)
        {
            LockscreenVisibility = NotificationVisibility.Public
        };

        if (enableVibration)
        {
            channel.EnableVibration(true);
            // Pattern in milliseconds: start at once, vibrate 1000, pause 500, vibrate 1000.
            var pattern = new long[] { 0, 1000, 500, 1000 };
            channel.SetVibrationPattern(pattern);
        }

        var manager = context.GetSystemService(Context.NotificationService) as NotificationManager;
        manager.CreateNotificationChannel(channel);

        return channelAppId;
    }
}
