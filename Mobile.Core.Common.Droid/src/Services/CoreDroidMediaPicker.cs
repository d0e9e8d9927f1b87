/*
 * Puts the .NET MAUI MediaPicker and FilePicker behind ICoreMediaPicker for Android. Capture,
 * photo pick and file pick pass their options straight through, and each awaited MAUI result is
 * returned as a CoreFileResult. Gallery picking uses the file picker with an Android MIME filter
 * rather than the media picker. Dismissing is a completed no-op.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid.Services
{
    public class CoreDroidMediaPicker : ICoreMediaPicker
    {
        public async Task<CoreFileResult> CapturePhotoAsync(MediaPickerOptions? options = null)
        {
            return await MediaPicker.CapturePhotoAsync(options);
        }

        public async Task<CoreFileResult> CaptureVideoAsync(MediaPickerOptions? options = null)
        {
            return await MediaPicker.CaptureVideoAsync(options);
        }

        public async Task<CoreFileResult> PickFileAsync(PickOptions options)
        {
            return await FilePicker.PickAsync(options);
        }

        /// <summary>
        /// Limits the chooser to JPEG images and any video type through MIME strings that are keyed
        /// only to Android. The title is applied only when customTitle has non-whitespace text, so
        /// the default "" leaves PickerTitle unset.
        /// </summary>
        public async Task<CoreFileResult> PickFromGalleryAsync(string customTitle = "", bool keepOriginalVideoSize = false)
        {
            var fileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.Android, new[] { "image/jpg", "image/jpeg", "video/*" } },
                });

            var options = new PickOptions
            {
                FileTypes = fileTypes
            };

            if (!string.IsNullOrWhiteSpace(customTitle))
            {
                options.PickerTitle = customTitle;
            }

            return await FilePicker.PickAsync(options);
        }

        public async Task<CoreFileResult> PickImageAsync(MediaPickerOptions? options = null)
        {
            return await MediaPicker.PickPhotoAsync(options);
        }

        public async Task DismissImagePickerAsync()
        {
            // Method not implemented - no implementation necessary
            await Task.CompletedTask;
        }
    }
}
