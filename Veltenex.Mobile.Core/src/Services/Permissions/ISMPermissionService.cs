/*
 * Runs permission flows for geolocation, notifications, video, photos and gallery, and also offers
 * a geolocation check and a notification warning shown when needed.
 */
namespace Veltenex.Mobile.Core.Services.Permissions;

public interface ISMPermissionService
{
    Task<bool> RunCaptureGeolocationPermissionFlow();
    Task<bool> HasGeolocationPermissions();
    Task RunNotificationPermissionFlow();
    void ShowNotificationPermissionWarningIfNeeded();
    Task<bool> RunVideoPermissionFlow(int bannerIdentifier);
    Task<bool> RunPhotoPermissionFlow();
    Task<bool> RunGalleryPermissionFlow();
}
