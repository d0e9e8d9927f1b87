/*
 * Keeps the device's push token in local preferences and sends it to the server, and passes
 * incoming push data messages on to the client-bound message manager as a push-triggered
 * synchronization. SavePushToken stores the token, GetPushToken reads it back, and
 * RegisterDeviceAsync reads it and sends it together with the current session's details.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Entities.Request;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers;
using Veltenex.Mobile.Core.Managers.ClientBoundMsg;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.ServerAccess.Proxies;

namespace Veltenex.Mobile.Core.Managers.PushNotification;

public class PushNotificationManager : SMBaseManager, IPushNotificationManager
{
    [TinyIoC.Inject]
    public IUserManager UserManager { get; set; }

    [TinyIoC.Inject]
    public global::Mobile.Core.Utilities.IPreference Preference { get; set; }

    [TinyIoC.Inject]
    public PushNotificationRegisterProxy PushNotificationRegisterProxy { get; set; }

    /// <summary>
    /// This property is static, so one injected instance is shared by every
    /// PushNotificationManager.
    /// </summary>
    [TinyIoC.Inject]
    public static IClientBoundMessageManager ClientBoundMessageManager { get; set; }

    public Task PushMessageTriggerAsync(PushNotificationDataMessage pushNotificationDataMessage)
    {
        // The message is forwarded with SyncReason.Push and null as the third argument.
        return ClientBoundMessageManager.TriggerSynchronizationAsync(SyncReason.Push, pushNotificationDataMessage, null);
    }

    public async Task RegisterDeviceAsync()
    {
        Logger.Info("Need to UpdatePushToken");
        var info = UserManager.GetCurrentSession();
        var pushToken = GetPushToken();
        // Without a current session nothing is sent and no error is raised.
        if (info != null)
        {
            Logger.Info($"EmpId {info.Username} Token Sent to Server");
            var register = new PushSystemRegisterRequest
            {
                PushToken = pushToken,
                SessionId = info.SessionId,
                Username = info.Username,
                CompanyId = info.CompanyId
            };
            // The token goes out as stored, without an emptiness check.
            await PushNotificationRegisterProxy.RegisterFirebaseTokenDeviceAsync(register);
        }
    }

    public string GetPushToken()
    {
        var pushToken = Preference.GetStringPreference(Constants.PushToken);
        // Only whether the token is empty is logged, never its value.
        Logger.Info($"GetToken Token is valid=[{!pushToken.IsEmpty()}]");
        return pushToken;
    }

    public void SavePushToken(string firebaseToken)
    {
        Logger.Info("Saving Token");
        Preference.SaveStringPreference(Constants.PushToken, firebaseToken);
    }
}
