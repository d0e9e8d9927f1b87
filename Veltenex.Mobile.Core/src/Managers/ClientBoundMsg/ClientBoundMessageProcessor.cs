/*
 * Pulls server change notifications one at a time, applies each to local data, then tells the UI
 * through bus messages. Process waits for PersistentClient to finish its pending messages, then
 * keeps requesting the message after LastMessageId. Each message goes to HandleClientBoundMessage,
 * which reloads or deletes the affected order, appointment, purchase order, schedule dates or
 * lookups. LastMessageId and the per-message attempt counts live in this instance and carry over
 * between Process calls, so a failing message is retried until it has failed three times and is
 * then skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core;
using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response.Cbm;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Managers.Dashboard;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Order;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.ClientBoundMsg
{
    /// <summary>
    /// Server Client Bound Messages
    /// This is here, as it is the most straightforward implementation for the sync,
    /// with no tables changes or triggers on the server.
    /// </summary>
    public class ClientBoundMessageProcessor : SMBaseManager, IClientBoundMessageProcessor
    {
        /// <summary>
        /// Number of handling attempts after which a message is skipped, so it cannot hold the
        /// sequence back for good.
        /// </summary>
        private const int MaxFailAttempsAllowed = 3;
        /// <summary>
        /// Deadline, counted from the start of Process, for waiting on PersistentClient's pending
        /// messages.
        /// </summary>
        private const int MaxSecondsForQueueMessages = 20;
        private const int MSForQueueSleep = 500;

        [Inject] public DatabaseProxy DBProxy { get; set; }
        [Inject] public ISecureStore SecureStore { get; set; }
        [Inject] public ClientBoundMessageProxy ClientBoundMessageProxy { get; set; }
        [Inject] public BusManager BusManager { get; set; }
        [Inject] public UserManager UserManager { get; set; }
        [Inject] public IPreference Preferences { get; set; }
        [Inject] public IAppointmentManager AppointmentManager { get; set; }
        [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
        [Inject] public PersistentClient PersistentClient { get; set; }
        [Inject] public IDashBoardManager DashBoardManager { get; set; }
        [Inject] public IMobilePreferencesManager MobilePreferencesManager { get; set; }
        [Inject] public ILookUpManager LookUpManager { get; set; }
        [Inject] public ISmSessionStorage SessionStorage { get; set; }
        [Inject] public IFormsManager FormsManager { get; set; }
        [Inject] public IPurchaseOrdersManager PurchaseOrdersManager { get; set; }
        /// <summary>
        /// Id of the last message accepted; each request starts from this id, and 0 means start
        /// from the beginning.
        /// </summary>
        private long LastMessageId { get; set; }
        /// <summary>
        /// Handling attempts per message id; an entry is removed once the sequence moves past that
        /// message.
        /// </summary>
        private readonly Dictionary<long, int> AttemptsByMsgId = new Dictionary<long, int>();

        public void ResetCbmId()
        {
            LastMessageId = 0;
        }

        /// <summary>
        /// Loops until no message is returned, there is no session, a request throws, or the
        /// pending-message wait passes its deadline. In every case the last sync date is saved
        /// before the counts are returned.
        /// </summary>
        public async Task<ProcessMsgResult> Process()
        {
            var stopwatch = Stopwatch.StartNew();
            var msgResult = new ProcessMsgResult()
            {
                LastMsgIdProcessed = this.LastMessageId,
                MsgHandlerFailed = 0,
                MsgDownloaded = 0,
            };

            bool exitMainLoop = false;
            var timeLimit = DateTime.Now.AddSeconds(MaxSecondsForQueueMessages);
            while (!exitMainLoop)
            {
                try
                {
                    // The deadline is only checked while this wait runs, so once no messages are
                    // pending, downloading can go on past it.
                    while (PersistentClient.HasPendingMessages)
                    {
                        await Task.Delay(MSForQueueSleep);
                        if (DateTime.Now > timeLimit)
                        {
                            exitMainLoop = true;
                            break;
                        }
                    }

                    if (exitMainLoop)
                        break;

                    var session = this.UserManager.GetCurrentSession();
                    // Without a current session there is no username or company id to ask with, so
                    // processing stops.
                    if (session == null)
                    {
                        exitMainLoop = true;
                        break;
                    }

                    var response = await ClientBoundMessageProxy.GetPendingMessagesAsync(LastMessageId, session.Username, session.CompanyId);
                    Logger.Info($"CBM: Message ID [{LastMessageId}] ");
                    // Null data means there is nothing after LastMessageId, which ends the loop
                    // normally.
                    if (response.Data != null)
                    {
                        msgResult.MsgDownloaded++;

                        var msg = response.Data;
                        Logger.Info($"CBM: Id=[{msg.MobileCBMQueueID}] type=[{msg.ChangeType}] table=[{msg.ChangeTable}] data=[{msg.ChangeData}]");
                        // The count rises on every download of the same id, because a failed
                        // message is fetched again while LastMessageId is unchanged.
                        if (AttemptsByMsgId.ContainsKey(msg.MobileCBMQueueID))
                        {
                            AttemptsByMsgId[msg.MobileCBMQueueID]++;
                        }
                        else
                        {
                            AttemptsByMsgId.Add(msg.MobileCBMQueueID, 1);
                        }

                        int failedAttempts = AttemptsByMsgId[msg.MobileCBMQueueID];

                        // A failed handling attempt is counted and followed by a two-second pause,
                        // and the next iteration fetches the same message again.
                        try
                        {
                            await HandleClientBoundMessage(msg);
                            IncrementSequenceMessage(msgResult, msg);
                        }
                        catch (Exception exp)
                        {
                            msgResult.MsgHandlerFailed++;
                            Logger.Error($"CBM: Error processing client bound message {failedAttempts} time(s): Id={msg.MobileCBMQueueID} Error:{exp.Message}");
                            await Task.Delay(2000);
                        }
                        
                        // Example: message 42 fails three times; on the third attempt
                        // failedAttempts is 3, so LastMessageId becomes 42 and the next request
                        // moves past it without its change ever being applied.
                        if (failedAttempts == MaxFailAttempsAllowed)
                        {
                            IncrementSequenceMessage(msgResult, msg);
                        }
                        continue;
                    }

                    exitMainLoop = true;
                }
                catch (OAuthException oauthException)
                {
                    // Handler errors are caught inside, so an OAuth failure here comes from the
                    // session or download step; it publishes a forced logout and ends the loop.
                    Logger.Info($"CBM: ClientBoundMessageManager.GetMessagesAsync, trigger force Logout because of exception=[{oauthException}]");
                    BusManager.Publish(new ForceLogoutEvent(this));
                    exitMainLoop = true;
                }
                catch (Exception e)
                {
                    // Any other error ends this pass with LastMessageId unchanged, so the next
                    // Process call resumes from the same point.
                    Logger.Info("CBM: Download failed " + e.Message);
                    exitMainLoop = true;
                }
            }

            stopwatch.Stop();
            Logger.Info($"CBM: elapsedMs=[{stopwatch.ElapsedMilliseconds}] Next ID=[{LastMessageId}]");

            // Update sync date
            this.Preferences.SaveStringPreference(Constants.LastSyncDateTimeUtc, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));

            return msgResult;
        }

        /// <summary>
        /// Accepting a message drops its attempt count and makes it the starting point for the next
        /// request.
        /// </summary>
        private void IncrementSequenceMessage(ProcessMsgResult msgResult, ClientBoundMessage msg)
        {
            AttemptsByMsgId.Remove(msg.MobileCBMQueueID);

            this.LastMessageId = msg.MobileCBMQueueID;
            msgResult.LastMsgIdProcessed = msg.MobileCBMQueueID;
        }

        /// <summary>
        /// ChangeTable picks the entity and ChangeData carries the payload: a JSON list of dates
        /// for schedule, nothing that is read for lookup, and a Guid for every other table. Any
        /// exception here, including a payload that is not a Guid, counts in Process as a failed
        /// attempt.
        /// </summary>
        protected async Task HandleClientBoundMessage(ClientBoundMessage msg)
        {
            string dataValue = msg.ChangeData;
            Logger.Info("----------> Handling " + msg.ChangeType + " for " + msg.ChangeTable);

            string entityType = msg.ChangeTable?.ToLower();

            var updatedDates = new List<DateTime>();

            Guid entityIdGuid = Guid.Empty;
            if (string.Compare(entityType, "schedule", true) == 0)
            {
                updatedDates = JsonConvert.DeserializeObject<List<DateTime>>(dataValue);
            }
            else if (string.Compare(entityType, "lookup", true) != 0)
            {
                entityIdGuid = new Guid(dataValue);
            }

            // Only Insert, Update and Delete are acted on; any other change type is ignored
            // without a warning and still counts as handled.
            switch (msg.ChangeType.UpperFirstLetterOnly())
            {
                case "Insert":
                case "Update":
                    switch (entityType)
                    {
                        // Besides the order itself, purchase order views are also told to refresh.
                        case "order":
                            await this.WorkOrderManager.DownloadWorkOrdersDetailAsync(new List<Guid> { entityIdGuid });
                            this.BusManager.Publish(new OrderUpdatedMessage(this, entityIdGuid));
                            this.BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
                            break;
                        case "appointment":
                            await this.AppointmentManager.DownloadAppointmentsDetailAsync(new List<Guid> { entityIdGuid });
                            this.BusManager.Publish(new AppointmentUpdatedMessage(this, entityIdGuid));
                            break;
                        case "schedule":
                            await ProcessScheduleChanges(updatedDates);
                            break;
                        // A lookup change reloads all lookups, the form lookups and the logged-in
                        // employee's access data, then publishes updates for all orders and for
                        // statuses.
                        case "lookup":
                            await LookUpManager.RefreshAllLookUpsAsync();
                            await FormsManager.StartRefreshingFormsLookups();
                            await RefreshFormAccessLevel();
                            
                            BusManager.Publish(new AllOrdersUpdatedMessage(this));
                            BusManager.Publish(new StatusesUpdatedMessage(this));

                            break;
                        case "purchase_order":
                            await PurchaseOrdersManager.RefreshPurchaseOrderAsync(entityIdGuid);
                            this.BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
                            break;
                        default:
                            Logger.Warn($"Unhandled Message {msg.ChangeType} {msg.ChangeTable} : {dataValue}");
                            break;
                    }
                    break;
                case "Delete":
                    {
                        switch (entityType)
                        {
                            case "order":
                                // Every local row with this id is fetched and deleted, and then
                                // views are notified with the same id.
                                var odr = await DBProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == entityIdGuid);
                                await DBProxy.DeleteAsync(odr);
                                this.BusManager.Publish(new OrderUpdatedMessage(this, entityIdGuid));
                                break;
                            case "appointment":
                                var apt = await DBProxy.WhereAsync<Entities.Appointment>(w => w.Id == entityIdGuid);
                                await DBProxy.DeleteAsync(apt);
                                this.BusManager.Publish(new AppointmentUpdatedMessage(this, entityIdGuid));
                                break;
                            // Schedule deletes take the same path as inserts and updates, because
                            // the payload carries only dates.
                            case "schedule":
                                await ProcessScheduleChanges(updatedDates);
                                break;
                            case "purchase_order":
                                var purchaseOrder = await DBProxy.WhereAsync<Entities.PurchaseOrders.PurchaseOrder>(w => w.Id == entityIdGuid);
                                await DBProxy.DeleteAsync(purchaseOrder);
                                this.BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
                                break;
                            // A lookup delete ends up here and is only logged.
                            default:
                                Logger.Warn($"Unhandled Message {msg.ChangeType} {msg.ChangeTable} : {dataValue}");
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Reloads the logged-in employees and refreshes the session's cached access information
        /// from them.
        /// </summary>
        private async Task RefreshFormAccessLevel()
        {
            var employee = await LookUpManager.GetLoggedEmployeesAsync();
            SessionStorage.UpdateAccessCacheInfo(employee);
        }

        private async Task ProcessScheduleChanges(List<DateTime> changedDates)
        {
            // VelteNex does not provide all three pieces of Data: id, date and changeType. 
            // We have to filter the closest dates and reload from server and that will 
            // filter the work orders the user has access to

            var scheduledDateLocal = MobilePreferencesManager.SelectedDateLocal;
            // Only changed dates whose date part matches today or the dashboard's selected date
            // are reloaded, each over its own DateTimeRange.
            var today = DateTime.Now.Date;
            var checkDates = new List<DateTime> { scheduledDateLocal, today };

            var datesToProcess = changedDates
                .Where(d1 => checkDates.Any(d2 => d1.Date == d2.Date))
                .Select(dt => DateTime.SpecifyKind(dt, DateTimeKind.Local)).ToList();

            if (datesToProcess.Count <= 0)
                return;

            var sendScheduleUpdatedMessage = false;
            foreach (var dateToProcess in datesToProcess)
            {
                // DateTime equality compares the full value including time. For example, a changed
                // date equal to today but not to the selected date reloads today's range without
                // publishing ScheduleUpdatedMessage.
                if (dateToProcess == scheduledDateLocal)
                {
                    sendScheduleUpdatedMessage = true;
                }                   

                await DashBoardManager.ProcessDashBoardScheduleChangeAsync(DateTimeRange.Create(dateToProcess));
            }

            if (sendScheduleUpdatedMessage)
            {
                BusManager.Publish(new ScheduleUpdatedMessage(this));
            }

            // Purchase order views are refreshed whenever at least one date was reloaded.
            this.BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
        }
    }

    /// <summary>
    /// Counters for one Process call; a retried message is counted again in MsgDownloaded and
    /// MsgHandlerFailed on each attempt.
    /// </summary>
    public class ProcessMsgResult
    {
        /// <summary>
        /// Starts at the LastMessageId in effect when Process began and moves forward with it.
        /// </summary>
        public long LastMsgIdProcessed { get; set; }
        public int MsgDownloaded { get; set; }
        public int MsgHandlerFailed { get; set; }
    }
}
