/*
 * Names the intent extras that carry serialized requests and scheduled notifications between
 * components.
 */
namespace Mobile.Core.Common.Droid.Utility;

public static class LocalNotificationExtraId
{
    public static string LOCALNOTIFICATIONREQUEST_ID = "LOCALNOTIFICATIONREQUEST_ID";
    public static string LOCALNOTIFICATIONMESSAGE_ID = "LOCALNOTIFICATIONMESSAGE_ID";
}
