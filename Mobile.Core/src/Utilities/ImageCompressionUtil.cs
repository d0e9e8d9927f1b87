/*
 * Downscales encoded image bytes to fit within given or default bounds, redraws them onto a white
 * sRGB surface and encodes the result as PNG. The caller gets whichever byte array is smaller, the
 * new encoding or the input. If that array is still over maxFileSize, a CompressionErrorException
 * is thrown instead. Scaling keeps the aspect ratio and never enlarges the image.
 */
using System;
using System.Linq;
using SkiaSharp;

namespace Mobile.Core.Utilities
{
    public static class ImageCompressionUtil
    {
        public static byte[] ResizeWithSkiaSharp(byte[] data, int? maxHeight = null, int? maxWidth = null, int compression =70, int? maxFileSize = null)
        {
            using (var input = new SKMemoryStream(data))
            {
                using (var codec = SKCodec.Create(input))
                {
                    // Rewinds the stream because creating the codec may have read from it, and
                    // SKData.Create reads from the current position.
                    input.Seek(0);
                    using (var original = SKImage.FromEncodedData(SKData.Create(input)))
                    {
                        int croppedHeight = original.Height;
                        int croppedWidth = original.Width;

                        // Defaults apply only when both bounds are null; if just one is given, the
                        // other stays null and counts as float.MaxValue below. A square image
                        // (ratio exactly 1) takes the portrait bounds.
                        if (maxHeight == null && maxWidth == null)
                        {
                            if ((float)original.Width / (float)original.Height > 1)
                            {
                                maxWidth = 1600;
                                maxHeight = 1200;
                            }
                            else
                            {
                                maxWidth = 1200;
                                maxHeight = 1600;
                            }
                        }

                        // The smaller ratio wins so both sides fit: 4000x3000 with the default
                        // 1600x1200 gives min(0.4, 0.4) = 0.4, and with only maxWidth 800 gives
                        // min(0.2, float.MaxValue) = 0.2, so 800x600.
                        var ResizeRate = Math.Min(maxWidth.HasValue ? (float)maxWidth.Value / original.Width : float.MaxValue, maxHeight.HasValue ? (float)maxHeight.Value / original.Height : float.MaxValue);

                        // A ratio of 1 or more keeps the original size, so images are never
                        // enlarged.
                        if (ResizeRate < 1)
                        {
                            croppedWidth = (int)Math.Floor(croppedWidth * ResizeRate);
                            croppedHeight = (int)Math.Floor(croppedHeight * ResizeRate);
                        }

                        var codecInfo = codec.Info;
                        // Non-sRGB sources are drawn into an explicit sRGB target, so the output
                        // is sRGB either way.
                        var targetInfo = codecInfo.ColorSpace.IsSrgb
                            ? new SKImageInfo(croppedWidth, croppedHeight)
                            : new SKImageInfo(croppedWidth, croppedHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul, SKColorSpace.CreateSrgb());

                        using (var surface = SKSurface.Create(targetInfo))
                        {
                            using (var paint = new SKPaint())
                            {
                                paint.IsAntialias = true;
                                paint.FilterQuality = SKFilterQuality.High;

                                // The canvas is filled before drawing, so transparent areas come
                                // out white.
                                surface.Canvas.Clear(SKColors.White);
                                var destination = new SKRect(0, 0, croppedWidth, croppedHeight);
                                surface.Canvas.DrawImage(original, destination, paint);
                                surface.Canvas.Flush();

                                using (var image = surface.Snapshot())
                                {
                                    using (var pngData = image.Encode(SKEncodedImageFormat.Png, compression))
                                    {
                                        var bitmapArray = pngData.ToArray();
                                        // If the re-encoding is not smaller, the original bytes
                                        // come back untouched, so the result can be in the input's
                                        // format rather than PNG.
                                        var response = bitmapArray.Length < data.Length ? bitmapArray : data;

                                        if (maxFileSize is null) return response;
                                        if (response.Length <= maxFileSize) return response;

                                        throw new CompressionErrorException("MaxFileSize", maxFileSize.GetValueOrDefault(), CompressionErrorType.OversizeError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public class CompressionErrorException : Exception
    {
        /// <summary>
        /// Set only by the constructor that takes a size limit; otherwise 0.
        /// </summary>
        public double MaxFileSize { get; }
        public CompressionErrorType ErrorType { get; }

        public CompressionErrorException()
        {
        }

        public CompressionErrorException(string message, Exception inner, CompressionErrorType errorType)
            : base(message, inner)
        {
            ErrorType = errorType;
        }

        public CompressionErrorException(string message, double maxFileSize, CompressionErrorType errorType)
            : base(message)
        {
            MaxFileSize = maxFileSize;
            ErrorType = errorType;
        }
    }
}
