/*
 * Loads bitmaps for a key that is either a local file path or a URL, returning them wrapped in
 * RecyclingBitmap and keeping URL downloads in a shared in-memory BitmapLruCache. A lookup first
 * checks the cache and drops any entry whose bitmap is no longer valid. Otherwise it decodes the
 * file, or downloads and decodes the URL, sampled down toward the requested size. The cache is
 * created on the first lookup, and RecycleRemovedEntry later recycles evicted bitmaps once they
 * are no longer displayed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Java.Lang;
using Android.Util;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Object = Java.Lang.Object;
using Environment = Android.OS.Environment;
using Application = Android.App.Application;
using Timer = System.Timers.Timer;
using PathUtility = Mobile.Core.Common.Droid.PathUtility;

namespace Mobile.Core.Common.Droid
{
    public static class CacheBitmapUtility
    {

        private static BitmapLruCache Cache;
        private static int CacheSize;

        /// <summary>
        /// Sizes the cache at one eighth of the runtime's maximum heap in bytes; for example a
        /// MaxMemory of 268435456 gives a CacheSize of 33554432.
        /// </summary>
        private static void CacheInit()
        {
            var maxMemory = (int)Runtime.GetRuntime().MaxMemory();
            CacheSize = maxMemory / 8;
            Cache = new BitmapLruCache(CacheSize);

        }

        public static async Task<RecyclingBitmap> GetBitmapFromCacheOrPathOrUrlAsync(string key, int maxWidth, int maxHeight)
        {

            // Yielding first hands an incomplete task back to the caller, so the synchronous file
            // read or download below runs as a continuation instead of inside the call.
            await Task.Yield();

            return GetBitmapFromCacheOrPathOrUrl(key, maxWidth, maxHeight);

        }


        public static RecyclingBitmap GetBitmapFromCacheOrPathOrUrl(string key, int maxWidth, int maxHeight)
        {
            if (Cache == null)
            {
                CacheInit();
            }

            var cachedBitmap = Cache.Get(key);

            if (cachedBitmap == null)
            {
                return GetBitmap(key, maxWidth, maxHeight);
            }

            else if (cachedBitmap != null &&
                    !((RecyclingBitmap)cachedBitmap).HasValidBitmap())
            {
                // An invalid entry is dropped before reloading, so it is not returned again on a
                // later lookup.
                Cache.Remove(key);
                return GetBitmap(key, maxWidth, maxHeight);
            }

            return (RecyclingBitmap)cachedBitmap;

        }

        public static RecyclingBitmap GetBitmapWebClient(string url, int maxWidth, int maxHeight)
        {

            Bitmap imageBitmap = null;

            try
            {
                using (var webClient = new WebClient())
                {
                    // Downloads and decodes synchronously; a WebException yields null, as does an
                    // empty response or a failed decode.
                    var imageBytes = webClient.DownloadData(url);
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = BitmapUtility.DecodeSampledBitmapFromBytes(imageBytes, maxWidth,
                            maxHeight);
                    }
                };

            }
            catch (WebException)
            {
            }

            if (imageBitmap != null)
            {
                RecyclingBitmap recyclingBitmap = new RecyclingBitmap() { Bitmap = imageBitmap };


                return recyclingBitmap;

            }
            return null;
        }

        private static RecyclingBitmap GetBitmap(string key, int maxWidth, int maxHeight)
        {
            RecyclingBitmap bmp = null;
            // Is an image path.
            if (File.Exists(key))
            {
                var bitmap = BitmapUtility.DecodeSampledBitmapFromPath(key, maxWidth, maxHeight);
                bmp = new RecyclingBitmap()
                {
                    Bitmap = bitmap
                };
            }
            // Else must be a URL.
            else
            {

                bmp = GetBitmapWebClient(key, maxWidth, maxHeight);
                // Only downloaded bitmaps smaller than the whole cache budget are stored; with
                // CacheSize 33554432, a bitmap of 48000000 bytes is returned but not cached.
                if (bmp != null && BitmapUtility.GetBitmapSize(bmp.Bitmap) < CacheSize)
                {
                    Cache.Put(key, bmp);
                }

            }

            return bmp;
        }

        /// <summary>
        /// Recycle all removed entries that are not currently visible. 
        /// The Cache may be resized and a bitmaps in the Cache that are not displayed are being removed
        /// To allow Garbarge Collection.
        /// </summary>
        public static void RecycleRemovedEntry()
        {
            if (Cache != null)
            {
                // Iterates over a snapshot so entries can be removed from BitmapsRemoved inside
                // the loop; bitmaps still displayed stay listed for a later call.
                foreach (RecyclingBitmap bitmap in Cache.BitmapsRemoved.ToList())
                {
                    // If the RecyclingBitmap is not displayed recycle it's Bitmap object and
                    // remove it from the RecyclingBitmap list.
                    if (bitmap != null && !bitmap.IsDisplayed)
                    {
                        if (bitmap.HasValidBitmap())
                        {
                            bitmap.Bitmap.Recycle();
                        }

                        Cache.BitmapsRemoved.Remove(bitmap);
                    }
                }
            }
        }

    }
}
