/*
 * Holds the shared permission logic for the platform permission services. The geolocation request
 * flow and check are built here, while the actual prompts, checks and settings dialog are left to
 * subclasses, along with the notification, video, photo and gallery flows. Geolocation calls pass
 * through WrapLocationAction, which turns any thrown exception into a logged default. The session
 * storage flag SkipGeolocationPermissionWarning is the shared state that stops the settings dialog
 * from being offered again while that flag stays set.
 */
using System;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Managers;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Resources;
using Microsoft.Maui.ApplicationModel;
using TinyIoC;

namespace Veltenex.Mobile.Core.Services.Permissions
{
    public abstract class SmPermissionServiceBase : SMBaseManager, ISMPermissionService
    {
        /// <summary>
        /// Injected by the container and null until injection runs, so the geolocation flow must
        /// not be called before then.
        /// </summary>
        [Inject]
        public ISmSessionStorage SmSessionStorage { get; set; } = null!;

        /// <summary>
        /// Returns false only when the settings dialog is shown and OpenSettings returns true;
        /// every earlier exit returns true. If the request throws, the default result (not seen,
        /// not granted) sends the flow on to the flag check.
        /// </summary>
        public async Task<bool> RunCaptureGeolocationPermissionFlow()
        {
            var permissionRequest = await WrapLocationAction(RequestGeolocationPermissions, new RequestResult(false, false));

            if (permissionRequest.IsPermissionGranted)
                return true;

            // Already saw the prompt in this session
            if (permissionRequest.HasSeenPermissionsPromptThisTime)
            {
                SmSessionStorage.SkipGeolocationPermissionWarning = true;
                return true;
            }

            // The warning has already been shown once, don't show it again
            if (SmSessionStorage.SkipGeolocationPermissionWarning)
                return true;

            SmSessionStorage.SkipGeolocationPermissionWarning = true;
            // The flag is set before the dialog is awaited, so a second call, whether during the
            // dialog or after it, skips the dialog.
            return !await OpenSettings(string.Empty, AppStrings.LocationPermissonMessage, AppStrings.NotNow, AppStrings.Settings);
        }

        public Task<bool> HasGeolocationPermissions()
        {
            return WrapLocationAction(CheckGeolocationPermissions, false);
        }

        /// <summary>
        /// Catches the specific MAUI exceptions before the general one so each gets its own log
        /// message. All three catch paths fall through to return defaultValue.
        /// </summary>
        private async Task<T> WrapLocationAction<T>(Func<Task<T>> action, T defaultValue)
        {
            try
            {
                return await action();
            }
            catch (FeatureNotSupportedException ex)
            {
                Logger.Error($"Feature unsupported error during location operation: {ex.Message}");
            }
            catch (PermissionException ex)
            {
                Logger.Error($"Permission error during location operation: {ex.Message}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Error during location operation: {ex.Message}");
            }

            return defaultValue;
        }

        public abstract Task RunNotificationPermissionFlow();

        public abstract void ShowNotificationPermissionWarningIfNeeded();

        public abstract Task<bool> RunVideoPermissionFlow(int bannerIdentifier);

        public abstract Task<bool> RunPhotoPermissionFlow();

        public abstract Task<bool> RunGalleryPermissionFlow();

        protected abstract Task<RequestResult> RequestGeolocationPermissions();

        protected abstract Task<bool> OpenSettings(string title, string message, string notNow, string openSettings);

        protected abstract Task<bool> CheckGeolocationPermissions();

        protected class RequestResult
        {
            public RequestResult(bool hasSeenPermissionsPromptThisTime, bool isPermissionGranted)
            {
                HasSeenPermissionsPromptThisTime = hasSeenPermissionsPromptThisTime;
                IsPermissionGranted = isPermissionGranted;
            }

            public bool HasSeenPermissionsPromptThisTime { get; }

            public bool IsPermissionGranted { get; }
        }
    }
}
