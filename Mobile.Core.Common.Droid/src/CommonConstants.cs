/*
 * Shared integer identifiers: ids for two kinds of notification, and distinct request codes for
 * permission prompts so that result callbacks can tell them apart, plus a preference key name.
 */
namespace Mobile.Core.Common.Droid;

public static class CommonConstants
{
    public static readonly int NotificationIdAndroidBreakReminder = 0;
    public static readonly int NotificationIdAndroidNotifications = 1;

    public static class Permission
    {
        public const int RequestLocation = 1;
        public const int RequestCamera = 2;
        public const int RequestReadExternalStorage = 3;
        public const int RequestAudio = 4;
        public const int RequestAllPermissions = 5;
        public const string PermissionsDeniedPref = "PERMISSIONS_DENIED_PREF";
    }
}
