/*
 * Declares one async permission flow per capability, covering notifications, camera, gallery,
 * scanner camera, fine location, audio, storage and geolocation capture; each returns a Task<bool>
 * result.
 */
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.CorePermissionService
{
	public interface ICorePermissionService
	{
		Task<bool> RunNotificationPermissionFlow();

		Task<bool> RunCameraPermissionFlow();

		Task<bool> RunGalleryPermissionFlow();

		Task<bool> RunCheckScannerCameraPermissionFlow();
		Task<bool> RunFineLocationPermissionFlow();

		Task<bool> RunRecordAudioPermissionFlow();

		Task<bool> RunStoragePermissionFlow();

		Task<bool> RunCaptureGeolocationPermissionFlow();
	}
}
