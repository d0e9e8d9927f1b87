using Microsoft.Maui.ApplicationModel;
using TinyIoC;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.CorePermissionService
{
    /// <summary>
    /// Shared permission flows. Platform subclasses supply the camera, fine location, notification
    /// and gallery flows and the geolocation request itself.
    /// </summary>
    public abstract class CorePermissionServiceBase : ICorePermissionService
    {
        /// <summary>
        /// Outcome of one geolocation request: whether a system prompt was shown during this call,
        /// and whether access ended up granted.
        /// </summary>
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

        /// <summary>
        /// Storage to keep track of if we have warned user about geolocation permission issues in current app session
        /// </summary>
        [Inject]
        public ISessionStorage SessionStorage { get; set; }

        [Inject]
        public ILogger Logger { get; set; }

        public async Task<bool> RunRecordAudioPermissionFlow()
        {
            // Checking first means no prompt is shown when access is already granted. The request
            // runs only otherwise.
            if (await Permissions.CheckStatusAsync<Permissions.Microphone>() == PermissionStatus.Granted)
            {
                return true;
            }
            else if (await Permissions.RequestAsync<Permissions.Microphone>() == PermissionStatus.Granted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public abstract Task<bool> RunCameraPermissionFlow();
        public abstract Task<bool> RunCheckScannerCameraPermissionFlow();

        /// <summary>
        /// Storage counts as granted only when both write and read are granted. The two statuses
        /// are checked, then requested, in parallel.
        /// </summary>
        public virtual async Task<bool> RunStoragePermissionFlow()
        {
            // If storage permission has previously been granted
            var storagePermissionStates = await Task.WhenAll(Permissions.CheckStatusAsync<Permissions.StorageWrite>(),
                                                             Permissions.CheckStatusAsync<Permissions.StorageRead>());

            if (storagePermissionStates.All(el => el == PermissionStatus.Granted))
                return true;

            // Both permissions are requested even if one of them was already granted.
            var requestStoragePermissionStates = await Task.WhenAll(Permissions.RequestAsync<Permissions.StorageWrite>(),
                                                                    Permissions.RequestAsync<Permissions.StorageRead>());

            if (requestStoragePermissionStates.All(el => el == PermissionStatus.Granted)) // If storage permission has just been granted
                return true;
            else
                return false;
        }

        /// <summary>
        /// True means access was granted or the caller should carry on without a warning. False
        /// comes only when access is missing, no prompt was shown and the session flag was not yet
        /// set.
        /// </summary>
        public async Task<bool> RunCaptureGeolocationPermissionFlow()
        {
            // A thrown exception yields (false, false), so it takes the same path as a denial
            // without a prompt.
            var requestPermissionsResult = await WrapLocationAction(RequestGeolocationPermissions,
                                                                    new RequestResult(false, false));

            // If permission has been granted, return early with granted state
            if (requestPermissionsResult.IsPermissionGranted)
                return true;
            // If we have seen the permission prompt this time and rejected it, we can skip future warnings about geolocation
            // access denied for the remainder of the session
            else if (requestPermissionsResult.HasSeenPermissionsPromptThisTime)
            {
                // A prompt the user just refused counts as the one warning for this session.
                SessionStorage.SkipGeolocationPermissionWarning = true;
                return true;
            }

            // If this is not the first time that user has failed to grant access to geolocation in a given app session,
            // skip alerting that access to geolocation is not possible. If user has just denied permission to geolocation.
            // prompt them once to give the app geolocation access. After we get the second failed request for geolocation
            // access, we will silently let the app continue to work.
            if (SessionStorage.SkipGeolocationPermissionWarning)
            {
                return true;
            }

            // Reset skip warning flag to true so if we have another
            // failure to access geolocation, we will skip alerting the user about geolocation permission problem
            SessionStorage.SkipGeolocationPermissionWarning = true;

            // We return false because geolocation has not been granted
            return false;
        }

        public abstract Task<bool> RunFineLocationPermissionFlow();

        public abstract Task<bool> RunNotificationPermissionFlow();

        public abstract Task<bool> RunGalleryPermissionFlow();

        protected abstract Task<RequestResult> RequestGeolocationPermissions();

        /// <summary>
        /// Logs any exception from the action and returns defaultValue, so nothing from a location
        /// action reaches the caller.
        /// </summary>
        private async Task<T> WrapLocationAction<T>(Func<Task<T>> action, T defaultValue)
        {
            // Note: Wrap all location actions in a try catch for OPS-8702 and OPS-8703

            try
            {
                return await action();
            }
            catch (FeatureNotSupportedException ex)
            {
                // Handle not supported on device exception
                Logger.Error("Feature unsupported error during location operation: " + ex.Message);
            }
            catch (PermissionException ex)
            {
                // Handle permission exception
                Logger.Error("Permission error during location operation: " + ex.Message);
            }
            catch (Exception ex)
            {
                // Unable to get location
                Logger.Error("Error during location operation: " + ex.Message);
            }

            return defaultValue;
        }
    }
}
