/*
 * Decides where the app goes at launch. On initialization it creates the local database if this
 * run has not created it yet, then checks for a current user session. With a session, it runs the
 * notification permission flow, starts the login processes, aligns preferences, starts a
 * foreground sync without waiting for it, and navigates to the main route. It then tags crash
 * reporting and analytics with the last logged-in user. Without a session, it navigates to the
 * login route.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.ClientBoundMsg;
using Veltenex.Mobile.Core.Managers.Database;
using Veltenex.Mobile.Core.Managers.Language;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Services.Permissions;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;
using System;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.ViewModels.Login
{
    public class SplashViewModel : SMBasePageViewModel
    {
        [Inject] public IUserManager UserManager { get; set; }
        [Inject] public IDatabaseManager DatabaseManager { get; set; }
        [Inject] public ISMPermissionService PermissionService { get; set; }
        [Inject] public ILoginFacade LoginFacade { get; set; }
        [Inject] public IClientBoundMessageManager ClientBoundMessageManager { get; set; }
        [Inject] public IRayGun RayGunUtil { get; set; }
        [Inject] public IMobilePreferencesManager MobilePreferencesManager { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public ILanguageManager LanguageManager { get; set; }
        [Inject] public ISupportInformation SupportInformation { get; set; }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Database creation is awaited before the session check, so it finishes ahead of every
            // login step below.
            if (!DatabaseManager.HasDatabaseBeenCreatedForThisRun())
            {
                await DatabaseManager.CreateDatabaseAsync();
            }

            if (UserManager.HasCurrentSession())
            {
                await PermissionService.RunNotificationPermissionFlow();

                await LoginFacade.InitProcesses(true);

                MobilePreferencesManager.AlignSelectedDate();
                MobilePreferencesManager.EnsureDefaultPreferences();
                // The sync task is not awaited, so navigation to the main route goes ahead while
                // the sync runs.
                ClientBoundMessageManager.TriggerSynchronizationAsync(SyncReason.MoveToForeground).RunAsync(null, null, null, null);

                // Navigation is requested before the user lookup, so crash-reporting and analytics
                // setup finish after the main route has been requested.
                NavigateTo(NavigationRoutes.Main);
                var lastLogged = UserManager.GetLastLoggedInUser();
                // With no last logged-in user, the crash-reporting user and analytics stay unset,
                // but the app is already on the main route.
                if (lastLogged != null)
                {
                    RayGunUtil.SetRayGunUser(lastLogged.Username);
                    var geolocationPermissions = await PermissionService.HasGeolocationPermissions();
                    
                    AnalyticsUtils.SetAnalytics(
                        Analytics, 
                        lastLogged.Username, 
                        lastLogged.CompanyId, 
                        LanguageManager.CurrentLanguage, 
                        SupportInformation.FullVersionName, 
                        geolocationPermissions,
                        true
                    );
                }
            }
            else
            {
                NavigateTo(NavigationRoutes.Login);
            }
        }
    }
}
