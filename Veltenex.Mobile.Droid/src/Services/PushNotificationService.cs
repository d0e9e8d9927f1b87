using System.Globalization;
using Android.App;
using Firebase.Messaging;
using TinyIoC;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Managers.PushNotification;
using Key = Veltenex.Mobile.Core.Constants.PushNotificationDataMessageKey;

namespace Veltenex.Mobile.Droid.Services;

/// <summary>
/// Firebase's messaging service: a new device token is saved for the registration sent at login, and a data push starts
/// the client-bound message sync (which acts only on a push carrying the current session's Jwt).
/// </summary>
[Service(Exported = false)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class PushNotificationService : FirebaseMessagingService
{
    static IPushNotificationManager PushNotificationManager => TinyIoCContainer.Current.Resolve<IPushNotificationManager>();

    public override void OnNewToken(string token) => PushNotificationManager.SavePushToken(token);

    public override void OnMessageReceived(RemoteMessage message)
    {
        string Value(string key) => message.Data.TryGetValue(key, out var value) ? value : null;
        _ = PushNotificationManager.PushMessageTriggerAsync(new PushNotificationDataMessage
        {
            NotificationId = Value(Key.NotificationId),
            SessionId = Value(Key.SessionId),
            Time = DateTime.TryParse(Value(Key.Time), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var time) ? time : default,
            EmployeeId = Value(Key.EmployeeId),
            CompanyId = Value(Key.CompanyId),
        });
    }
}
