using System;
using System.IO;
using System.Threading.Tasks;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Android.Graphics;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.AppCompat.Content.Res;
using Android.Content;
using Android.Graphics.Drawables;
using System.Net.Http;
using Android.Media;
using Android.OS;
using Java.Lang;
using Android.Runtime;
using static Android.Provider.ContactsContract.CommonDataKinds;
using Android.Webkit;
using Orientation = Android.Media.Orientation;

namespace Mobile.Core.Common.Droid
{
    /// <summary>
    /// Static helpers that decode, sample, rotate, scale, convert and save Android bitmaps. Methods
    /// that return a new Bitmap hand ownership of it to the caller.
    /// </summary>
    public static class BitmapUtility
    {

        /// <summary> 
        /// Download an image from a URL and decode it into a sampled Bitmap. 
        /// </summary> 
        /// <param name="url">URL of image to open.</param>
        /// <param name="reqWidth">The width, in pixels, of the desired sample.</param>
        /// <param name="reqHeight">The height, in pixels, of the desired sample.</param>
        /// <returns>Bitmap image.</returns> 
        public static async Task<Bitmap> GetImageBitmapFromUrlAsync(string url, int reqWidth, int reqHeight)
        {
            Bitmap imageBitmap = null;

            // Only HttpRequestException is caught, so a failed request returns null, while other
            // failures such as a bad URL still throw.
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var imageBytes = await httpClient.GetByteArrayAsync(url);

                    // An empty body is never decoded, so the result stays null.
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = DecodeSampledBitmapFromBytes(imageBytes, reqWidth, reqHeight);
                    }
                }
            }
            catch (HttpRequestException)
            {  
            }

            return imageBitmap;
        }


        /// <summary>
        /// Decode and sample down a Bitmap from an Image resource's buffer.
        /// </summary>
        /// <param name="imageBytes">The buffer of the image.</param>
        /// <param name="reqWidth">The width, in pixels, of the desired sample.</param>
        /// <param name="reqHeight">The height, in pixels, of the desired sample.</param>
        /// <returns>Bitmap image.</returns>
        public static Bitmap DecodeSampledBitmapFromBytes(byte[] imageBytes, int reqWidth, int reqHeight)
        {
            using (var options = new BitmapFactory.Options())
            {
                // The first pass only reads the image size into options and allocates no pixels,
                // which is what CalculateInSampleSize needs.
                options.InJustDecodeBounds = true;
                using (var b = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options))
                {
                    options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
                }
                // This must be reset before the second decode, or the second call would also
                // return no pixels.
                options.InJustDecodeBounds = false;

                return BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options);
            }
        }

        /// <summary>
        /// Decode, rotate and sample down a Bitmap from an image file.
        /// </summary>
        /// <param name="path">The string location of the image.</param>
        /// <param name="reqWidth">The width, in pixels, of the desired sample.</param>
        /// <param name="reqHeight">The height, in pixels, of the desired sample.</param>
        /// <returns>Bitmap image.</returns>
        public static Bitmap DecodeSampledBitmapFromPath(string path, int reqWidth, int reqHeight)
        {
           return RotateAndScaleImage(path, reqWidth, reqHeight);
        }

        /// <summary>
        /// Calculate the InSampleSize parameter. Image bounds are read using
        /// inJustDecodeBounds. So check to see how much compression is needed.
        /// </summary>
        /// <param name="options">The Image Bitmaps BitmapFactory.Options object.</param>
        /// <param name="reqWidth">The width, in pixels, of the desired sample.</param>
        /// <param name="reqHeight">The height, in pixels, of the desired sample.</param>
        /// <returns>compression value.</returns>
        private static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            // An image already within the requested bounds is decoded at full size (sample size
            // 1).
            if (height > reqHeight || width > reqWidth)
            {

                int halfHeight = height / 2;
                int halfWidth = width / 2;

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        /// <summary>
        /// Calculate the InSampleSize parameter. Image file is being read using
        /// inJustDecodeBounds set to true. So check to see how much compression is needed.
        /// </summary>
        /// <param name="filePath">The full file path to the file.</param>
        /// <param name="reqWidth">The width, in pixels, of the desired sample.</param>
        /// <param name="reqHeight">The height, in pixels, of the desired sample.</param>
        /// <returns>compression value.</returns>
        private static int CalculateInSampleSize(string filePath, int reqWidth, int reqHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            using (var options = new BitmapFactory.Options())
            {
                options.InJustDecodeBounds = true;
                // Only the bounds are read here; the returned bitmap holds no pixels and is
                // disposed straight away.
                using (var bitmap = BitmapFactory.DecodeFile(filePath, options))
                {
                    return CalculateInSampleSize(options, reqWidth, reqHeight);
                }
            }
        }

        /// <summary>
        /// Returns null when the file does not exist rather than throwing.
        /// </summary>
        public static byte[] FromImageToByte(string filePath)
        {
            if (File.Exists(filePath))
            {
                return File.ReadAllBytes(filePath);
            }
            return null;

        }

        public static async Task<bool> SaveBitmap(Bitmap bmp, string filePath, int reqWidth, int reqHeight, Bitmap.CompressFormat format, IPathUtility pathUtility)
        {

            // The bitmap is first written at full quality to a sibling ".temp" file, then rotated,
            // scaled and written to filePath, and the temp file is deleted once that succeeds.
            var tempPath = $"{filePath}.temp";
            // OpenOrCreate does not truncate, so if an older, longer temp file exists its trailing
            // bytes remain after the new data.
            using (var fs = System.IO.File.Open(tempPath, FileMode.OpenOrCreate))
            {
                await bmp.CompressAsync(format, 100, fs);
            };

            return await CopyOrCutAndRotateScalingImageAsync(tempPath, reqWidth, reqHeight, format, pathUtility, filePath, true);
        }

        /// <summary>
        /// Same as SaveBitmap except the temp file uses the given quality; the final write inside
        /// RotateAndScaleImageAsync still uses quality 100.
        /// </summary>
        public static async Task<bool> SaveAndCompressBitmap(Bitmap bmp, string filePath, int reqWidth, int reqHeight, Bitmap.CompressFormat format, IPathUtility pathUtility, int compressionQlty)
        {

            var tempPath = $"{filePath}.temp";
            using (var fs = System.IO.File.Open(tempPath, FileMode.OpenOrCreate))
            {
                await bmp.CompressAsync(format, compressionQlty, fs);
            };

            return await CopyOrCutAndRotateScalingImageAsync(tempPath, reqWidth, reqHeight, format, pathUtility, filePath, true);
        }

        /// <summary>
        /// Overload that always saves as JPEG.
        /// </summary>
        public static async Task<bool> CopyOrCutAndRotateScalingImageAsync(string filePath, int reqWidth, int reqHeight, IPathUtility pathUtility, string newPath = null, bool deleteOrigFile = false)
        {
            return await CopyOrCutAndRotateScalingImageAsync(filePath, reqWidth, reqHeight, Bitmap.CompressFormat.Jpeg, pathUtility, newPath, deleteOrigFile);
        }

        /// <summary>
        /// The finally block deletes the source only when rotating and saving succeeded into a
        /// different file, so with deleteOrigFile set a failure keeps the source file.
        /// </summary>
        public static async Task<bool> CopyOrCutAndRotateScalingImageAsync(string filePath, int reqWidth, int reqHeight, Bitmap.CompressFormat format, IPathUtility pathUtility, string newPath, bool deleteOrigFile)
        { 
            bool result = false;
            try
            {
                result = await RotateAndScaleImageAsync(filePath, reqWidth, reqHeight, format, newPath);
                return result;
            }
            finally
            {
                if(deleteOrigFile && result && newPath != null && newPath != filePath)
                {
                    pathUtility.DeleteFile(filePath);
                }

            }
        }

        /// <summary>
        /// Returns false for a missing file or any exception and never throws. With newPath null
        /// the source file is overwritten in place.
        /// </summary>
        public static async Task<bool> RotateAndScaleImageAsync(string filePath, int reqWidth, int reqHeight, Bitmap.CompressFormat format, string newPath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }

                // FileMode.Create truncates, so the output never keeps stale bytes.
                var outputpath = newPath ?? filePath;

                using (Bitmap bmp = RotateAndScaleImage(filePath, reqWidth, reqHeight))
                {
                    using (FileStream stream = System.IO.File.Open(outputpath, FileMode.Create))
                    {
                        await bmp.CompressAsync(format, 100, stream);
                        bmp.Recycle();
                    }

                }

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }

        }



        /// <summary>
        /// Maps EXIF orientation to degrees clockwise. Normal, mirrored or transposed values and
        /// unreadable files all give null, so the caller leaves the image unrotated.
        /// </summary>
        public static int? GetRotation(string filePath)
        {

            try
            {
                using (ExifInterface exif = new ExifInterface(filePath))
                {
                    var orientation = (Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                    switch (orientation)
                    {
                        case Orientation.Rotate90:
                            return 90;
                        case Orientation.Rotate180:
                            return 180;
                        case Orientation.Rotate270:
                            return 270;
                        default:
                            return null;
                    }
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static Bitmap RotateAndScaleImage(string filePath, int reqWidth, int reqHeight)
        {
                using (var matrix = new Matrix())
                {
                    // The rotation is read from EXIF before decoding, because the decoded pixels
                    // do not carry the orientation.
                    var rotation = GetRotation(filePath);
                    if (rotation != null)
                    {
                        matrix.PostRotate(rotation.Value);
                    }

                    using (BitmapFactory.Options options = new BitmapFactory.Options())
                    {
                        // The sample size comes from the stored, unrotated dimensions, so for a 90
                        // or 270 degree image the request is matched against swapped sides.
                        options.InSampleSize = CalculateInSampleSize(filePath, reqWidth, reqHeight);

                        var bmp = BitmapFactory.DecodeFile(filePath, options);
                        // The sampled source bitmap is not recycled here after the rotated copy is
                        // made.
                        return Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true);
                    }

                }
        }

        /// <summary>
        /// Decodes with sampling, applies the EXIF rotation, then scales to fit within maxWidth by
        /// maxHeight. Intermediate bitmaps are recycled and only the final one is returned.
        /// </summary>
        public static Bitmap ScaleKeepAspectRatioAndRotateBitmap(string filePath, int maxWidth, int maxHeight)
        {
            using (var options = new BitmapFactory.Options())
            {
                options.InSampleSize = CalculateInSampleSize(filePath, maxWidth, maxHeight);

                var source = BitmapFactory.DecodeFile(filePath, options);

                var rotation = GetRotation(filePath);
                if (rotation != null)
                {
                    using (var matrix = new Matrix())
                    {
                        matrix.PreRotate(rotation.Value);
                        var newBitmap = Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, false);
                        // CreateBitmap can return the same instance when the matrix changes
                        // nothing, so the source is only recycled when a new bitmap was made.
                        if (newBitmap != source)
                        {
                            source.Recycle();
                            source.Dispose();
                        }

                        return ScaleKeepAspectRatioBitmap(newBitmap, maxWidth, maxHeight);
                    }
                }

                return ScaleKeepAspectRatioBitmap(source, maxWidth, maxHeight);
            }
        }

        /// <summary>
        /// Scales by the smaller of the two ratios so the whole image fits inside the box with its
        /// aspect ratio kept; it also enlarges small images. Example: 2000x1000 into 500x500 gives
        /// min(0.25, 0.5) = 0.25, so the result is 500x250. The source is recycled whenever a new
        /// bitmap is returned, so callers must not use it afterwards.
        /// </summary>
        public static Bitmap ScaleKeepAspectRatioBitmap(Bitmap sourceBitmap, int maxWidth, int maxHeight, int? useMethod = 1)
        {
            if (sourceBitmap == null)
            {
                return null;
            }

            var sourceWidth = (float)sourceBitmap.Width;
            var sourceHeight = (float)sourceBitmap.Height;

            float widthRatio = maxWidth / sourceWidth;
            float heightRatio = maxHeight / sourceHeight;

            var ratioScale = System.Math.Min(widthRatio, heightRatio);

            // A null useMethod, or any value other than 0 or 1, falls through to the canvas
            // method.
            switch (useMethod)
            {
                //Scalling method 1
                case 0:
#pragma warning disable CS0618 // Type or member is obsolete
                    using (var resizeMatrix = new Matrix())
                    {

                        resizeMatrix.PostScale(ratioScale, ratioScale);
                        var newBitmap = Bitmap.CreateBitmap(sourceBitmap, 0, 0,
                            (int)System.Math.Round((double)sourceWidth),
                            (int)System.Math.Round((double)sourceHeight), resizeMatrix, false);
                        if (newBitmap != sourceBitmap)
                        {
                            sourceBitmap.Recycle();
                            sourceBitmap.Dispose();
                        }

                        return newBitmap;
                    }
                //Scalling method 2
                case 1:
                    // The casts truncate, so a scaled side can lose up to one pixel and becomes
                    // zero for very small ratios, which CreateScaledBitmap rejects.
                    Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(sourceBitmap, (int)(sourceWidth * ratioScale),
                            (int)(sourceHeight * ratioScale), true);

                    if (scaledBitmap != sourceBitmap)
                    {
                        sourceBitmap.Recycle();
                        sourceBitmap.Dispose();
                    }

                    return scaledBitmap;
                //Scalling method 3
                case 2:
                default:
                    float scalePointX = 0;
                    float scalePointY = 0;
                    // The new bitmap is always Argb8888, whatever the source config was.
                    var destBitmap = Bitmap.CreateBitmap((int)(sourceWidth * ratioScale),
                            (int)(sourceHeight * ratioScale), Bitmap.Config.Argb8888);
                    var canvas = new Canvas(destBitmap);
                    var scaleMatrix = new Matrix();
                    scaleMatrix.SetScale(ratioScale, ratioScale, scalePointX, scalePointY);
                    canvas.Matrix = (scaleMatrix);
                    canvas.DrawBitmap(sourceBitmap, 0, 0, new Paint(PaintFlags.FilterBitmap));

                    if (destBitmap != sourceBitmap)
                    {
                        sourceBitmap.Recycle();
                        sourceBitmap.Dispose();
                    }
#pragma warning restore CS0618 // Type or member is obsolete
                    return destBitmap;
            }
        }

        /// <summary>
        /// Create Byte array from Android Image Bitmap.
        /// </summary>
        /// <param name="image">The Image Bitmap.</param>
        /// <param name="compress">The compress format to use: PNG, JPEG or WEBP.</param>
        /// <param name="quality">The amount to compress the image. Default is 100.</param>
        /// <returns>The byte array of Image Bitmap.</returns>
        public static byte[] BitmapToBytes(Bitmap image, Bitmap.CompressFormat compress, int quality = 100)
        {
            return ToBytes(image, compress, quality);
        }

        /// <summary>
        /// Create Byte array from Android Image Bitmap.
        /// </summary>
        /// <param name="image">The Image Bitmap.</param>
        /// <param name="compress">The compress format to use: PNG, JPEG or WEBP.</param>
        /// <param name="quality">The amount to compress the image. Default is 100.</param>
        /// <returns>The byte array of Image Bitmap.</returns>
        public static byte[] ToBytes(this Bitmap image, Bitmap.CompressFormat compress, int quality = 100)
        {
            // Encodes into memory and returns the compressed bytes; the quality argument is
            // ignored by lossless formats such as PNG.
            byte[] buffer;
            using (var stream = new MemoryStream())
            {
                image.Compress(compress, quality, stream);
                buffer = stream.ToArray();
            }

            return buffer;
        }

        /// <summary>
        /// Converts a byte[] to Android Image Bitmap
        /// </summary>
        /// <param name="imageBytes"></param>
        /// <returns></returns>
        public static Bitmap BytesToBitmap(byte[] imageBytes)
        {
            return ToBitmap(imageBytes);
        }

        /// <summary>
        /// Converts a byte[] to Android Image Bitmap
        /// </summary>
        /// <param name="imageBytes"></param>
        /// <returns></returns>
        public static Bitmap ToBitmap(this byte[] imageBytes)
        {
            // Returns null when the bytes cannot be decoded; a null array throws.
            return BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
        }


        /// <summary>
        /// BitmapDeepCopy
        /// </summary>
        /// <param name="origBitmap"></param>
        /// <returns></returns>
        public static Bitmap BitmapDeepCopy(Bitmap origBitmap)
        {
            // Draws into a new Argb8888 bitmap, so the copy does not share pixels with the
            // original and its config can differ from it.
            Bitmap imageCopy = Bitmap.CreateBitmap(origBitmap.Width, origBitmap.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(imageCopy);
            canvas.DrawBitmap(origBitmap, 0, 0, null);

            return imageCopy;
        }

        /// <summary>
        /// GetBitmapSize
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static int GetBitmapSize(Bitmap bitmap)
        {
            // AllocationByteCount includes reused buffer space, which can be larger than
            // ByteCount; it is used from KitKat on.
            var size = (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat) ? bitmap.ByteCount : bitmap.AllocationByteCount;
            if (size < 0)
            {
                throw new System.Exception("Negative size: " + bitmap);
            }

            return size;
        }

        public static int[] GetImageDimension(string filePath)
        {
            using (var options = new BitmapFactory.Options())
            {
                options.InJustDecodeBounds = true;
                // Only the bounds are decoded. If the file cannot be read, both values are -1.
                BitmapFactory.DecodeFile(filePath, options);

                return new int[2] { options.OutWidth, options.OutHeight };
            }
        }

        /// <summary>
        /// Converts the vector of drawable into bitmap.
        /// </summary>
        /// <param name="context">Our application context.</param>
        /// <param name="drawableId">The drawable res id that you want to use as a bitmap.</param>
        /// <returns>The bitmap that we converted from a vector drawable.</returns>
        public static Bitmap GetBitmapFromVectorDrawable(Context context, int drawableId)
        {
            Drawable drawable = AppCompatResources.GetDrawable(context, drawableId);

            // Before Lollipop the drawable is wrapped and mutated so that drawing it does not
            // change the shared drawable state.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                drawable = DrawableCompat.Wrap(drawable).Mutate();
#pragma warning restore CS0618 // Type or member is obsolete
            }

            // CreateBitmap throws when the intrinsic size is not positive, as it is for drawables
            // that have no intrinsic size.
            var bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth,
                    drawable.IntrinsicHeight,
                    Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return bitmap;
        }

        /// <summary>
        /// Get a Bitmap from a given Drawable
        /// </summary>
        /// <param name="drawable"></param>
        /// <returns></returns>
        public static Bitmap GetBitmapFromNewDrawable(Drawable drawable)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                drawable = DrawableCompat.Wrap(drawable).Mutate();
#pragma warning restore CS0618 // Type or member is obsolete
            }

            var bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth,
                    drawable.IntrinsicHeight,
                    Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return bitmap;
        }

        /// <summary>
        /// Create a Background Image that is a combination of a main image and an offset color
        /// </summary>
        /// <param name="bitmap1"></param>
        /// <param name="leftOffSet"></param>
        /// <param name="rightOffSet"></param>
        /// <param name="topOffset"></param>
        /// <param name="bottomOffset"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Bitmap CreateBackgroundImageWithOffset(Bitmap bitmap1, int leftOffSet, int rightOffSet, int topOffset, int bottomOffset, Color color)
        {
            // The offsets add a margin filled with color around the image; negative offsets would
            // crop it.
            var result = Bitmap.CreateBitmap(bitmap1.Width + leftOffSet + rightOffSet, bitmap1.Height + topOffset + bottomOffset, Bitmap.Config.Argb8888);
            var canvas = new Canvas(result);

            canvas.DrawColor(color);
            canvas.DrawBitmap(bitmap1, leftOffSet, topOffset, null);

            return result;
        }
    }
}
