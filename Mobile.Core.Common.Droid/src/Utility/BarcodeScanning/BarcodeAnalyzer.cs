using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Util;
using AndroidX.Camera.Core;
using Java.IO;
using Java.Lang;
using Java.Nio;
using Java.Util;
using Microsoft.Maui.Devices;
using Mobile.Core.Utilities.BarcodeScanning;
using Xamarin.Google.MLKit.Vision.BarCode;
using Xamarin.Google.MLKit.Vision.Barcode.Common;
using Xamarin.Google.MLKit.Vision.Common;

namespace Mobile.Core.Common.Droid.Utility.BarcodeScanning
{
    /// <summary>
    /// CameraX analyzer. It throttles frames, decodes them with ML Kit and reports hits through
    /// BarcodeUtility, optionally with a JPEG and a vibration.
    /// </summary>
    public class BarcodeAnalyzer : Java.Lang.Object, AndroidX.Camera.Core.ImageAnalysis.IAnalyzer
    {
        #region Private Fields

        private readonly BarcodeUtility _utility;
        private readonly IBarcodeScanner _barcodeScanner;

        // If this value is not updated, the analyzer fails and closes. This is a problem with the camera and/or ML.
        private long _lastRunTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
        // So the default time and the _lastAnalysisTime between 'Analyze' occurences doesn't get stuck due to _lastRunTime.
        private long _lastAnalysisTime = System.DateTimeOffset.MinValue.ToUnixTimeMilliseconds();

        #endregion Private Fields

        #region Constructors

        public BarcodeAnalyzer(BarcodeUtility utility)
        {
            _utility = utility;

            // Configure default scan interval if unspecified.
            if (_utility.ScanInterval < 100)
            {
                // Intervals under 100 ms are replaced by 500 ms and written back to the shared
                // utility.
                _utility.ScanInterval = 500;
            }

            _barcodeScanner = Xamarin.Google.MLKit.Vision.BarCode.BarcodeScanning.GetClient(new BarcodeScannerOptions.Builder()
                .SetBarcodeFormats(0x0000)
                .Build());
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// async void, because CameraX calls this synchronously and it returns at the first await.
        /// Exceptions must be caught here since nothing observes them. The proxy is only closed in
        /// finally, after every await completes. CameraX delivers no further frame to this analyzer
        /// until the proxy is closed.
        /// </summary>
        public async void Analyze(IImageProxy proxy)
        {
            try
            {
                var mediaImage = proxy.Image;
                // Returning here still reaches finally, so the proxy is closed.
                if (mediaImage == null)
                {
                    return;
                }

                // Updated for every frame that has an image, including frames the throttle skips.
                _lastRunTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // This method is called separately, however, the time between calls can be small. This ensures a minimum time between each frame to be processed.
                if (_lastRunTime - _lastAnalysisTime > _utility.ScanInterval && _utility.IsScanning)
                {
                    // Example: with a 500 ms interval and the last analysis at 1000, a frame at
                    // 1400 is skipped and one at 1501 is processed. The MinValue start lets the
                    // first frame always pass.
                    _lastAnalysisTime = _lastRunTime;

                    var image = InputImage.FromMediaImage(mediaImage, proxy.ImageInfo.RotationDegrees);

                    // Attempt to decode barcode(s) contained within the image.
                    var results = ProcessBarcodeResult(await ToAwaitableTask(_barcodeScanner.Process(image)));

                    // ProcessBarcodeResult returns null both for no result and for an empty list.
                    if (results == null || _utility == null)
                    {
                        return;
                    }

                    // Should the barcodes be returned by the event handler?
                    // Additionally, another scan shouldn't be triggered if scanning is paused / stopped.
                    if (!_utility.IsScanning)
                    {
                        // Rechecked because scanning may have been stopped while the scanner was
                        // running.
                        return;
                    }

                    // Stays an empty array, not null, when no image is requested.
                    byte[] jpegImageData = new byte[0];

                    // Use the proxy width and height based on the if the camera feed is portrait or landscape.
                    int width, height;
                    // Dimensions reported to the handler are swapped when the rotation is 90 or 270
                    // degrees.
                    if (System.Math.Abs(proxy.ImageInfo.RotationDegrees) % 180 == 90)
                    {
                        width = mediaImage.Height;
                        height = mediaImage.Width;
                    }
                    else
                    {
                        width = mediaImage.Width;
                        height = mediaImage.Height;
                    }

                    // Is returning the barcode image enabled?
                    if (_utility.ReturnBarcodeImage)
                    {
                        // Convert from YUV_420_888 to NV21 (YUV) to JPEG. This is currently how CameraX returns
                        // image data by default.
                        var nv21Bytes = YUV_420_888toNV21(mediaImage);
                        // Encoded with the unrotated sensor dimensions; rotation is applied
                        // afterwards.
                        jpegImageData = NV21toJPEG(nv21Bytes, mediaImage.Width, mediaImage.Height);

                        // Rotate the jpeg according to the image's rotation.
                        jpegImageData = RotateJpeg(jpegImageData, proxy.ImageInfo.RotationDegrees);
                    }

                    if (_utility.VibrationOnDetected)
                    {
                        Vibration.Vibrate(200);
                    }

                    _utility.TriggerOnDetected(results, jpegImageData, width, height);
                    // Holds the proxy for a second after a detection, so no new frame is analyzed
                    // during that time.
                    await Task.Delay(1000);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                // Exceptions on a background thread aren't bubbled up to the calling thread.
                Log.Debug(nameof(BarcodeUtility), ex.ToString());
            }
            catch (System.Exception ex)
            {
                Log.Debug(nameof(BarcodeUtility), ex.ToString());
            }
            finally
            {
                // The documentation with this make this seem as if it should automatically clear the 'analyze' function from being
                // called again. It does not. By not closing the proxy, this will not ever be called again. This will cause the
                // camera to stop scanning.
                SafeCloseImageProxy(proxy);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Convert video feed bytes from <see cref="ImageFormatType.Yuv420888" /> to <see cref="ImageFormatType.Nv21" />.<br/>
        /// <br/>
        ///
        /// SEE: <a href="https://developer.android.com/reference/android/graphics/ImageFormat#YUV_420_888">ImageFormat.YUV_420_888</a>
        /// </summary>
        /// <param name="image"/>
        /// <returns></returns>
        private static byte[] YUV_420_888toNV21(Image image)
        {
            // The incoming image can potentially be cropped
            var crop = image.CropRect;
            // Output is crop width * height * bits per pixel / 8. YUV_420_888 has 12 bits per
            // pixel, so 640x480 gives 460800 bytes: 307200 of Y, then 153600 of interleaved
            // chroma.
            ImageFormatType format = image.Format;
            int width = crop.Width();
            int height = crop.Height();

            // Image planes (YUV)
            Image.Plane[] planes = image.GetPlanes();

            // Final match = bits per pixel * (image width * image height) / byte size
            byte[] data = new byte[width * height *
                                         ImageFormat.GetBitsPerPixel(format) / 8];

            // bytes per row as determined by Plane RowStride
            var rowBuffer = new byte[planes[0].RowStride];

            // rowBuffer is sized from the Y row stride. Each strided copy reads (w - 1) *
            // pixelStride + 1 bytes into it.
            int channelOffset = 0;
            int outputStride = 1;

            // For each plane, compute the pixel and row stride, then copy from the plane's buffer to the output buffer.
            for (int i = 0; i < planes.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            channelOffset = 0;
                            outputStride = 1;
                            break;
                        }
                    case 1:
                        {
                            // NV21 stores chroma as V,U pairs after Y. U (plane 1) fills the odd
                            // offsets from w*h+1, and V (plane 2) fills the even offsets from w*h,
                            // stepping by 2.
                            channelOffset = width * height + 1;
                            outputStride = 2;
                            break;
                        }
                    case 2:
                        {
                            channelOffset = width * height;
                            outputStride = 2;
                            break;
                        }
                }

                ByteBuffer buffer = planes[i].Buffer;
                int rowStride = planes[i].RowStride;
                int pixelStride = planes[i].PixelStride;

                // Chroma planes are subsampled by two in both directions. Example: a 640x480 crop
                // gives 320x240 chroma, with crop offsets halved to match.
                int shift = i == 0 ? 0 : 1;

                int w = width >> shift;
                int h = height >> shift;

                // Move the pixel stream position
                buffer.Position(rowStride * (crop.Top >> shift) + pixelStride * (crop.Left >> shift));

                for (int row = 0; row < h; ++row)
                {
                    int length;

                    // Bulk copy only for tightly packed luma. Chroma always has outputStride 2, so
                    // it goes pixel by pixel.
                    if (pixelStride == 1 && outputStride == 1)
                    {
                        length = w;

                        // Copy entire row
                        buffer.Get(data, channelOffset, length);
                        channelOffset += length;
                    }
                    else
                    {
                        // Reads only up to the last needed byte, because the final row of a plane
                        // can be shorter than rowStride. Example: w 320 with pixelStride 2 reads
                        // 639 bytes.
                        length = (w - 1) * pixelStride + 1;

                        buffer.Get(rowBuffer, 0, length);

                        for (int col = 0; col < w; ++col)
                        {
                            // Copy a single pixel based on the pixel stride
                            data[channelOffset] = rowBuffer[col * pixelStride];
                            channelOffset += outputStride;
                        }
                    }

                    // No skip after the last row, which keeps the position from moving past the
                    // end of the buffer.
                    if (row < h - 1)
                    {
                        // Skip the remaining bytes of the row
                        buffer.Position(buffer.Position() + rowStride - length);
                    }
                }
            }

            return data;
        }

        private static byte[] NV21toJPEG(byte[] nv21, int width, int height)
        {
            var output = new MemoryStream();
            var yuv = new YuvImage(nv21, ImageFormatType.Nv21, width, height, null);

            // Compresses the full frame at quality 100.
            yuv.CompressToJpeg(new Android.Graphics.Rect(0, 0, width, height), 100, output);
            return output.ToArray();
        }

        /// <summary>
        /// Decodes, rotates by the given degrees, and re-encodes as JPEG at quality 100.
        /// </summary>
        private static byte[] RotateJpeg(byte[] jpegData, int rotationDegrees)
        {
            var originalBitmap = BitmapFactory.DecodeByteArray(jpegData, 0, jpegData.Length);

            var matrix = new Matrix();
            matrix.PostRotate(rotationDegrees);

            // Create a new rotated image, based on the original bitmap
            originalBitmap = Bitmap.CreateBitmap(originalBitmap, 0, 0, originalBitmap.Width, originalBitmap.Height, matrix, true);

            var output = new MemoryStream();
            originalBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, output);

            return output.ToArray();
        }

        /// <summary>
        /// Close can throw if the proxy is already closed or disposed. Those exceptions are
        /// swallowed so the finally block never throws.
        /// </summary>
        private void SafeCloseImageProxy(IImageProxy proxy)
        {
            try
            {
                proxy?.Close();
            }
            catch (System.ObjectDisposedException) { }
            catch (System.ArgumentException) { }
        }

        /// <summary>
        /// Bridges a Play Services task to an awaitable .NET task. Completion depends entirely on
        /// TaskCompleteListener setting taskCompletionSource.
        /// </summary>
        private static Task<Java.Lang.Object> ToAwaitableTask(Android.Gms.Tasks.Task task)
        {
            var taskCompletionSource = new TaskCompletionSource<Java.Lang.Object>();
            var onCompleteListener = new TaskCompleteListener(taskCompletionSource);

            task.AddOnCompleteListener(onCompleteListener);

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Returns null instead of an empty list when nothing was found, which the caller checks.
        /// </summary>
        private static List<BarcodeResult> ProcessBarcodeResult(Java.Lang.Object result)
        {
            if (result == null)
            {
                return null;
            }

            var barcodes = result.JavaCast<ArrayList>();

            if (barcodes.IsEmpty)
            {
                return null;
            }

            var results = new List<BarcodeResult>();
            foreach (var barcodeNative in barcodes.ToArray())
            {
                var scannedBarcode = barcodeNative.JavaCast<Xamarin.Google.MLKit.Vision.Barcode.Common.Barcode>();

                // The format cast assumes BarcodeFormats uses the same numeric values as ML Kit.
                results.Add(new BarcodeResult
                {
                    BarcodeType = ConvertBarcodeResultTypes(scannedBarcode.ValueType),
                    BarcodeFormat = (BarcodeFormats)scannedBarcode.Format,
                    DisplayValue = scannedBarcode.DisplayValue,
                    RawValue = scannedBarcode.RawValue,
                    BoundingBox = ToNetRectangle(scannedBarcode.BoundingBox),
                    RawData = scannedBarcode.GetRawBytes()
                });
            }

            return results;
        }

        private static System.Drawing.Rectangle ToNetRectangle(Android.Graphics.Rect rect)
        {
            // Example: Rect(10, 20, 110, 70) becomes Rectangle(10, 20, 100, 50).
            return new System.Drawing.Rectangle(rect.Left, rect.Top, rect.Width(), rect.Height());
        }

        #endregion Private Methods

        #region Internal Static Methods

        /// <summary>
        /// Converts barcode result types from Xamarin's <see cref="Barcode"/> to <see cref="BarcodeTypes"/>.
        /// </summary>
        /// <param name="barcodeValueType"></param>
        /// <returns></returns>
        internal static BarcodeTypes ConvertBarcodeResultTypes(int barcodeValueType)
        {
            // Any value type not listed here maps to Unknown.
            switch (barcodeValueType)
            {
                case Barcode.TypeCalendarEvent: return BarcodeTypes.CalendarEvent;
                case Barcode.TypeContactInfo: return BarcodeTypes.ContactInfo;
                case Barcode.TypeDriverLicense: return BarcodeTypes.DriversLicense;
                case Barcode.TypeEmail: return BarcodeTypes.Email;
                case Barcode.TypeGeo: return BarcodeTypes.GeographicCoordinates;
                case Barcode.TypeIsbn: return BarcodeTypes.Isbn;
                case Barcode.TypePhone: return BarcodeTypes.Phone;
                case Barcode.TypeProduct: return BarcodeTypes.Product;
                case Barcode.TypeSms: return BarcodeTypes.Sms;
                case Barcode.TypeText: return BarcodeTypes.Text;
                case Barcode.TypeUrl: return BarcodeTypes.Url;
                case Barcode.TypeWifi: return BarcodeTypes.WiFi;
                default: return BarcodeTypes.Unknown;
            }
        }

        /// <summary>
        /// Converts from <see cref="BarcodeFormats"/> to the equivalent ML Kit barcode format value.
        /// </summary>
        /// <param name="barcodeFormats"></param>
        /// <returns></returns>
        internal static int ConvertBarcodeFormats(BarcodeFormats barcodeFormats)
        {
            // Starts with no bits set, and each requested flag ORs in the matching ML Kit
            // constant.
            var barcodeFormat = 0x0000;

            // Documentation about the barcode formats can be found here:
            // https://developers.google.com/ml-kit/reference/android/com/google/mlkit/vision/barcode/Barcode
            if (barcodeFormats.HasFlag(BarcodeFormats.CodaBar))
            {
                barcodeFormat |= Barcode.FormatCodabar;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Code128))
            {
                barcodeFormat |= Barcode.FormatCode128;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Code93))
            {
                barcodeFormat |= Barcode.FormatCode93;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Code39))
            {
                barcodeFormat |= Barcode.FormatCode39;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.CodaBar))
            {
                barcodeFormat |= Barcode.FormatCodabar;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.DataMatrix))
            {
                barcodeFormat |= Barcode.FormatDataMatrix;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Ean13))
            {
                barcodeFormat |= Barcode.FormatEan13;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Ean8))
            {
                barcodeFormat |= Barcode.FormatEan8;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Itf))
            {
                barcodeFormat |= Barcode.FormatItf;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Pdf417))
            {
                barcodeFormat |= Barcode.FormatPdf417;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.QRCode))
            {
                barcodeFormat |= Barcode.FormatQrCode;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Upca))
            {
                barcodeFormat |= Barcode.FormatUpcA;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Upce))
            {
                barcodeFormat |= Barcode.FormatUpcE;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.Aztec))
            {
                barcodeFormat |= Barcode.FormatAztec;
            }
            if (barcodeFormats.HasFlag(BarcodeFormats.All))
            {
                barcodeFormat |= Barcode.FormatAllFormats;
            }

            return barcodeFormat;
        }

        #endregion Internal Static Methods
    }
}
