/*
 * Receives the alarms set by LocalNotificationCenter.Notify, rebuilds the request from the intent
 * extra and hands it to the registered ILocalNotificationCenter to post. Exported is false, so
 * only this app can send it broadcasts.
 */
using Android.Content;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility;

[BroadcastReceiver(Enabled = true, Exported = false)]
public class ScheduledAlarmHandler : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent)
    {
        var serializedRequest = intent.GetStringExtra(LocalNotificationExtraId.LOCALNOTIFICATIONREQUEST_ID);

        var request = JsonConvert.DeserializeObject<LocalNotificationRequest>(serializedRequest);

        var service = TinyIoCContainer.Current.Resolve<ILocalNotificationCenter>();

        service.BuildNativeNotificationRequest(request);
    }
}
