/*
 * Coordinates sign-in and sign-out across the app's managers. Login first authenticates through
 * UserManager and, only on success, runs the post-login setup in a fixed order: crash-report user,
 * notification permission, lookup download, background processes, pending message cleanup, push
 * registration, access rights, form download and analytics. A failure in any setup step produces a
 * failed LoginResult instead of throwing. Logout stops the background client and clears the
 * caches, the session and the local data.
 */
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.ClientBoundMsg;
using Veltenex.Mobile.Core.Managers.CreditCards;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Lookups;
using Veltenex.Mobile.Core.Managers.Language;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.PushNotification;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Services.Permissions;
using Veltenex.Mobile.Core.ViewModels.Appointment.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using System;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.User
{
    public class LoginFacade : SMBaseManager, ILoginFacade
    {
        [Inject]
        public IUserManager UserManager { get; set; }
        [Inject]
        public IClientBoundMessageManager ClientBoundMessageManager { get; set; }
        [Inject]
        public IPushNotificationManager PushNotificationManager { get; set; }
        [Inject]
        public IRayGun RayGunUtil { get; set; }
        [Inject]
        public ILookUpManager LookUpManager { get; set; }
        [Inject]
        public PersistentClient PersistentClient { get; set; }
        [Inject]
        public ISMPermissionService PermissionService { get; set; }
        [Inject]
        public OrderStatusCache OrderStatusCache { get; set; }
        [Inject]
        public AppointmentStatusCache AppointmentStatusCache { get; set; }
        [Inject]
        public ISmSessionStorage SmSessionStorage { get; set; }
        [Inject]
        public ICreditCardsManager CreditCardsManager { get; set; }
        [Inject]
        public IServiceHistoryManager ServiceHistoryManager { get; set; }
        [Inject]
        public IFormsManager FormsManager { get; set; }
        [Inject]
        public FormsLookupManager FormsLookupManager { get; set; }
        [Inject]
        public IMobilePreferencesManager MobilePreferencesManager { get; set; }
        [Inject]
        public IAnalytics Analytics { get; set; }
        [Inject]
        public ISupportInformation SupportInformation { get; set; }
        [Inject]
        public ILanguageManager LanguageManager { get; set; }
        [Inject]
        public FTNIManager FTNIManager { get; set; }

        /// <summary>
        /// A failed server login is returned unchanged and none of the setup runs. Setup exceptions
        /// are logged. A LoginInterruptedException keeps its specific reason, and any other
        /// exception is wrapped whole. The session already stored by UserManager.LoginAsync is not
        /// removed here when setup fails.
        /// </summary>
        public async Task<LoginResult> LoginAsync(string companyId, string userName, string password)
        {
            LoginResult result = await UserManager.LoginAsync(companyId, userName, password);

            if (result.Success)
            {
                try
                {
                    RayGunUtil.SetRayGunUser(userName);

                    await PermissionService.RunNotificationPermissionFlow();
                    // Lookups are downloaded before RefreshAccessRights, which reads the logged
                    // employee through LookUpManager.
                    await DownloadLookUpsAsync();
                    // Passing false selects the normal start, which flushes queued messages.
                    await InitProcesses(false);
                    await ClientBoundMessageManager.DeletePendingCBMAsync();
                    await PushNotificationManager.RegisterDeviceAsync();
                    await RefreshAccessRights();
                    FormsManager.StartFormManagerDownloadAtStartup();
                    var isLocationAccessGranted = await PermissionService.HasGeolocationPermissions();
                    AnalyticsUtils.SetAnalytics(Analytics, userName, companyId, LanguageManager.CurrentLanguage, SupportInformation.FullVersionName, isLocationAccessGranted, false);
                }
                catch (LoginInterruptedException ex)
                {
                    Logger.Error(ex);
                    return new LoginResult(ex.Reason);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return new LoginResult(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps any lookup failure so that LoginAsync reports LookupDownloadError instead of a
        /// generic exception. The original exception is kept as InnerException.
        /// </summary>
        private async Task DownloadLookUpsAsync()
        {
            try
            {
                await LookUpManager.DownloadLookUpsAsync();
            }
            catch (Exception exception)
            {
                throw new LoginInterruptedException(LoginFailureReason.LookupDownloadError, "Lookups download failed", exception);
            }
        }

        /// <summary>
        /// The persistent client is stopped first, so it is not running while the state is torn
        /// down. CompleteLogoutAsync deletes the stored session and the local tables. The method
        /// returns true whenever it completes. An exception from any step propagates and skips the
        /// steps after it.
        /// </summary>
        public async Task<bool> LogoutAsync()
        {
            PersistentClient.Stop();
            SmSessionStorage.Reset();
            OrderStatusCache.Clear();
            AppointmentStatusCache.Clear();
            CreditCardsManager.ClearStoredCards();
            await FormsLookupManager.ClearLookupDataAsync();
            await ServiceHistoryManager.ResetAsync();
            FTNIManager.RemoveSession();
            await UserManager.CompleteLogoutAsync();
            ClientBoundMessageManager.HaltClientBoundProcessor();
            MobilePreferencesManager.ClearCurrentSettings();
            return true;
        }

        /// <summary>
        /// A silent login starts the persistent client without flushing. A normal login awaits
        /// StartAndFlushMessages. In both cases the client-bound processor and the service history
        /// start after the client.
        /// </summary>
        public async Task InitProcesses(bool isSilentLogin)
        {
            if (isSilentLogin)
                PersistentClient.Start();
            else
                await PersistentClient.StartAndFlushMessages();
            ClientBoundMessageManager.InitClientBoundProcessor();
            await ServiceHistoryManager.InitAsync();
        }

        /// <summary>
        /// Loads the logged employee and passes it to session storage to update its access cache.
        /// </summary>
        private async Task RefreshAccessRights()
        {
            Entities.Employee employee = await LookUpManager.GetLoggedEmployeesAsync();
            SmSessionStorage.UpdateAccessCacheInfo(employee);
        }

        /// <summary>
        /// Private exception that carries a LoginFailureReason out of the setup steps, so that
        /// LoginAsync can build a result for that specific reason.
        /// </summary>
        class LoginInterruptedException : Exception
        {
            public LoginFailureReason Reason { get; }

            public LoginInterruptedException(LoginFailureReason reason)
            {
                Reason = reason;
            }

            public LoginInterruptedException(LoginFailureReason reason, string message) : base(message)
            {
                Reason = reason;
            }

            public LoginInterruptedException(LoginFailureReason reason, string message, Exception inner) : base(message, inner)
            {
                Reason = reason;
            }
        }
    }
}
