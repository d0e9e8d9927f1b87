/*
 * Keeps client-bound messages in sync from four kinds of trigger: a repeating fallback timer, push
 * notifications, forced requests and returns to the foreground. All four go through
 * TriggerSynchronizationAsync, which handles one call at a time under an async lock and, while the
 * device is online, hands the work to the injected message processor. InitClientBoundProcessor
 * resets the processor's message id and then starts the timer, and HaltClientBoundProcessor stops
 * it. A timer tick goes through the same locked entry point, so it waits for any sync already
 * running there.
 */
using System.Timers;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.ClientBoundMsg
{
    public class ClientBoundMessageManager : SMBaseManager, IClientBoundMessageManager
    {
        /// <summary>
        /// Only TriggerSynchronizationAsync takes this lock; calling TryToStartSyncronizationAsync
        /// directly runs a sync without waiting on it.
        /// </summary>
        private readonly AsyncLock asyncLocker = new();
        /// <summary>
        /// Set one hour back, so the first foreground check sees at least 60 minutes gone, and any
        /// threshold below that lets the first check through.
        /// </summary>
        private DateTime LastSyncOnMovingToForeGround = DateTime.UtcNow.AddHours(-1);

        #region Injections

        [Inject]
        public DatabaseProxy DBProxy { get; set; }
        [Inject]
        public ClientBoundMessageProxy CBMProxy { get; set; }
       
        [Inject]
        public IConnectivityStatus ConnectivityStatus { get; set; }
        [Inject]
        public IClientBoundMessageProcessor ClientBoundMessageProcessor { get; set; }
        [Inject]
        public UserManager UserManager { get; set; }
        [Inject]
        public IAnalytics Analytics { get; set; }

       	#endregion Injections

        /// <summary>
        /// Created in the constructor but idle until InitClientBoundProcessor starts it.
        /// </summary>
        private readonly System.Timers.Timer FallBackTimer;

		public ClientBoundMessageManager()
        {
            // With AutoReset on, Elapsed fires again after every interval until Stop is called.
            FallBackTimer = new(Constants.FallBackTimerCBM)
            {
                AutoReset = true
            };
            // The handler is an async void lambda, and an exception leaving it would be rethrown
            // on the thread pool, so failures are caught and logged here.
            FallBackTimer.Elapsed += async (sender, e) =>
            {
                try
                {
                    await FallBackTimer_Elapsed(sender, e);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };

            Logger.Info($"Start timer {Constants.FallBackTimerCBM}");
        }

        public void InitClientBoundProcessor()
        {
            // The id is reset before the timer starts, so no tick can run against the old id.
            this.ClientBoundMessageProcessor.ResetCbmId();

            FallBackTimer.Start();
        }

        public void HaltClientBoundProcessor()
        {
            FallBackTimer.Stop();
        }

        /// <summary>
        /// Does nothing without a current session, and logs server failures without passing them
        /// on.
        /// </summary>
        public async Task DeletePendingCBMAsync()
        {
            try
            {
                var session = UserManager.GetCurrentSession();
                if (session != null)
                {
                    await CBMProxy.DeletePendingMessagesAsync(session.Username, session.CompanyId);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// pushNotificationDataMessage must be non-null when syncReason is PushNotification,
        /// because its fields are read without a check. Any other reason value only takes and
        /// releases the lock.
        /// </summary>
        public async Task TriggerSynchronizationAsync(SyncReason syncReason, PushNotificationDataMessage pushNotificationDataMessage = null, string systemTrayNotificationId = null)
        {
            // The lock is held for the whole awaited sync, so triggers that overlap queue up and
            // run one after another.
            using (await this.asyncLocker.LockAsync())
            {
                if (syncReason == SyncReason.PushNotification)
                {
                    var session = UserManager.GetCurrentSession();
                    if (session != null)
                    {
                        // Pushes tagged with another session's id are logged and dropped.
                        if (pushNotificationDataMessage.SessionId == session.SessionId)
                        {
                            Logger.Info($"Synchronization CBM for {syncReason}. Push Message of {pushNotificationDataMessage.Time}. Notification Id {pushNotificationDataMessage.NotificationId}");

                            await TryToStartSyncronizationAsync();

                            Analytics.LogEvent("WW_PushNotification");
                        }
                        else
                        {
                            Logger.Warn($"Discard Push received for a different Session. Current Session {session.SessionId}. Message Session {pushNotificationDataMessage.SessionId} of {pushNotificationDataMessage.Time}. Notification Id {pushNotificationDataMessage.NotificationId}");
                            Analytics.LogEvent("WW_PushNotification Discarded");
                        }
                    }
                    else
                    {
                        Logger.Warn($"Received Push without Session. Message of {pushNotificationDataMessage.Time}. Notification Id {pushNotificationDataMessage.NotificationId}");
                        Analytics.LogEvent("WW_PushNotification Discarded");
                    }
                }
                else if (syncReason == SyncReason.FallBackTimer || syncReason == SyncReason.ForceSync)
                {
                    Logger.Info($"Synchronization CBM for {syncReason}");

                    await this.TryToStartSyncronizationAsync();
                }
                else if(syncReason == SyncReason.MoveToForeground)
                {
                    // Example: with a threshold of 10 and a last foreground sync 4 minutes ago,
                    // nothing happens; 11 minutes ago, a sync runs. Push and timer syncs do not
                    // move this timestamp.
                    if((DateTime.UtcNow - LastSyncOnMovingToForeGround).TotalMinutes > Constants.SyncOnComingToForegroundThreshold)
                    {
                        Logger.Info($"Synchronization CBM for {syncReason}");

                        await this.TryToStartSyncronizationAsync();

                        // Stamped only after the sync completes; if it throws, the old time stays
                        // and the exception leaves the method.
                        LastSyncOnMovingToForeGround = DateTime.UtcNow;
                    }
                }
            }
        }

        /// <summary>
        /// Offline calls only log a warning and do not retry; the next trigger tries again.
        /// </summary>
        public async Task TryToStartSyncronizationAsync()
        {
            if (ConnectivityStatus.IsConnected())
            {
                ProcessMsgResult processMsgResult = await this.ClientBoundMessageProcessor.Process();

                Logger.Info($"Process CBM Last Id {processMsgResult.LastMsgIdProcessed} Results: [Downloaded {processMsgResult.MsgDownloaded}] - [Failed {processMsgResult.MsgHandlerFailed}] ");
            }
            else
            {
                Logger.Warn($"Synchronization not available due to internet connection");
            }
        }

        #region FallBack Synchronization

        private Task FallBackTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            return this.TriggerSynchronizationAsync(SyncReason.FallBackTimer);
        }

        #endregion FallBack Synchronization

    }
}
