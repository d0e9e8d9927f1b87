/*
 * Starts and halts client-bound message processing, deletes pending messages and triggers a sync,
 * optionally with push notification data.
 */
using Veltenex.Mobile.Core.Entities.MobileModels;

namespace Veltenex.Mobile.Core.Managers.ClientBoundMsg;

public interface IClientBoundMessageManager
{
    void InitClientBoundProcessor();
    void HaltClientBoundProcessor();
    Task DeletePendingCBMAsync();
    Task TriggerSynchronizationAsync(SyncReason syncReason, PushNotificationDataMessage pushNotificationDataMessage = null, string systemTrayNotificationId = null);
}
