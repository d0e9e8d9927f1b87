/*
 * Media capture and picking contract; each call returns a CoreFileResult and accepts MAUI
 * MediaPickerOptions or PickOptions where a parameter is offered.
 */
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    public interface ICoreMediaPicker
    {
        Task<CoreFileResult> CapturePhotoAsync(MediaPickerOptions options = null);
        Task<CoreFileResult> CaptureVideoAsync(MediaPickerOptions options = null);
        Task<CoreFileResult> PickFileAsync(PickOptions options = null);
        /// <summary>
        /// Gallery picking takes a custom title and a keep-original-video-size flag instead of MAUI
        /// options.
        /// </summary>
        Task<CoreFileResult> PickFromGalleryAsync(string customTitle = "", bool keepOriginalVideoSize = false);
        Task<CoreFileResult> PickImageAsync(MediaPickerOptions options = null);
        Task DismissImagePickerAsync();
    }
}
