/*
 * Maps each permission flow onto MAUI permission checks and requests. Every request checks the
 * current status first and prompts the user only when the permission is not already granted. The
 * notification permission is requested only on Android 13 (Tiramisu) and later, because earlier
 * versions have no runtime notification permission. The geolocation request also reports whether a
 * prompt was made. When the user chooses to open settings, the app's system settings page is
 * shown.
 */
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using TinyIoC;
using Veltenex.Mobile.Core.Services.Permissions;

namespace Veltenex.Mobile.Droid.Services;

/// <summary>
/// Android permission flows (notifications, camera, microphone, photos, location) through the
/// platform's permission requests.
/// </summary>
public class SmPermissionService : SmPermissionServiceBase
{
    [Inject]
    public IDialog Dialog { get; set; }

    public override async Task RunNotificationPermissionFlow()
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
        {
            await Permissions.RequestAsync<Permissions.PostNotifications>();
        }
    }

    public override async void ShowNotificationPermissionWarningIfNeeded()
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu
            && await Permissions.CheckStatusAsync<Permissions.PostNotifications>() != PermissionStatus.Granted)
        {
            await RunNotificationPermissionFlow();
        }
    }

    /// <summary>
    /// Video needs both permissions. Because &amp;&amp; stops at the first false, the microphone is
    /// asked for only after the camera is granted.
    /// </summary>
    public override async Task<bool> RunVideoPermissionFlow(int bannerIdentifier) =>
        await Request<Permissions.Camera>() && await Request<Permissions.Microphone>();

    public override Task<bool> RunPhotoPermissionFlow() => Request<Permissions.Camera>();

    public override Task<bool> RunGalleryPermissionFlow() => Request<Permissions.Photos>();

    protected override async Task<RequestResult> RequestGeolocationPermissions()
    {
        if (await CheckGeolocationPermissions())
        {
            // Location is already granted, so nothing is requested. The first value is false here
            // and true below, so it records whether a request was made.
            return new RequestResult(false, true);
        }

        return new RequestResult(true, await Request<Permissions.LocationWhenInUse>());
    }

    protected override async Task<bool> OpenSettings(string title, string message, string notNow, string openSettings)
    {
        // The dictionary keys are the results tied to each button, so a true result means the user
        // picked the open-settings choice.
        var openSettingsChosen = await Dialog.WithMultipleActionsAsync(title, message, new Dictionary<bool, string>
        {
            [false] = notNow,
            [true] = openSettings
        });

        if (openSettingsChosen)
        {
            AppInfo.ShowSettingsUI();
        }

        return openSettingsChosen;
    }

    protected override async Task<bool> CheckGeolocationPermissions() =>
        await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted;

    private static async Task<bool> Request<TPermission>() where TPermission : Permissions.BasePermission, new() =>
        await Permissions.CheckStatusAsync<TPermission>() == PermissionStatus.Granted
        || await Permissions.RequestAsync<TPermission>() == PermissionStatus.Granted;
}
