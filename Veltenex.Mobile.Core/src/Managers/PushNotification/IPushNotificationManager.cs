/*
 * Registers the device for push notifications, saves its Firebase token and handles an incoming
 * data message.
 */
using Veltenex.Mobile.Core.Entities.MobileModels;

namespace Veltenex.Mobile.Core.Managers.PushNotification;

public interface IPushNotificationManager
{
    Task RegisterDeviceAsync();
    Task PushMessageTriggerAsync(PushNotificationDataMessage pushNotificationDataMessage);
    void SavePushToken(string firebaseToken);
}
