/*
 * Downloads files by URL into the internal cache directory and remembers, in a static in-memory
 * dictionary, which local path each URL was saved to. GetPathName reuses that path while the file
 * still exists. Otherwise it downloads the bytes through WebClient or an IRestClient, writes them
 * with SaveFile and records the new path. GetFile wraps the result in a Java File. The mapping
 * lasts only as long as the process, and only SaveFile's write runs under the lock.
 */
using Android.Content;
using Java.IO;
using File = Java.IO.File;
using Java.Lang;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using TinyIoC;
using Environment = System.Environment;

namespace Mobile.Core.Common.Droid
{
    public static class CacheFileDwlUtility
    {
        static Dictionary<string, string> cache = new Dictionary<string, string>();
        private static readonly object locker = new object();
        /// <summary>
        /// Resolved when the class is first used, so IPathUtility must already be registered in the
        /// TinyIoC container by then.
        /// </summary>
        static IPathUtility PathUtility = TinyIoCContainer.Current.Resolve<IPathUtility>();

        /// <summary>
        /// Adding an existing key overwrites its path instead of throwing.
        /// </summary>
        public static void Add(string key, string value)
        {
            if (cache.ContainsKey(key))
            {
                cache[key] = value;
            }
            else
            {
                cache.Add(key, value);
            }
        }
        private static string Get(string key)
        {
            if (cache.ContainsKey(key))
            {
               return cache[key];
            }
            return null;
        }

        public static async Task<File> GetFile(string url, string filename, string prefix = "")
        {
            string pathname = await GetPathName(url, filename, prefix);
            if(pathname != null)
            {
                return new File(pathname);
            }
            // A null path from GetPathName becomes an exception here; download errors from
            // WebClient propagate unchanged.
            throw new System.Exception("File Download Error");
        }

        private static async Task<byte[]> GetBytesFromUrlAsync(string url)
        {
            byte[] imageBytes;
            using (var webClient = new WebClient())
            {
                imageBytes = await webClient.DownloadDataTaskAsync(new Uri(url));
            }
            return imageBytes;
        }

        public static async Task<string> GetPathName(string url, string filename, string prefix)
        {
            string pathname = Get(url);

            // A remembered path is reused only while its file exists, so a cached file deleted
            // elsewhere is downloaded again.
            if (pathname == null || !PathUtility.FileExists(pathname))
            {
                var b = await GetBytesFromUrlAsync(url);

                if (b == null)
                {
                    return null;
                }

                pathname = SaveFile(filename, b, prefix);

                if(pathname != null)
                {
                    Add(url, pathname);
                }

            }
            return pathname;
        }

        public static async Task<string> GetPathName(IRestClient restClient, string url, string filename, string prefix)
        {
            string pathname = Get(url);

            if (pathname == null || !PathUtility.FileExists(pathname))
            {
                try
                {
                    using (var r = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url))
                    {
                        var response = await restClient.RequestBinaryAsync(r);
                        var b = response.Content;

                        if (b != null && b.Length != 0)
                        {
                            pathname = SaveFile(filename, b, prefix);

                            if (pathname != null)
                            {
                                Add(url, pathname);
                            }
                        }
                    }

                }
                catch (System.Exception)
                {
                    // Any failure in the REST request or in reading its content makes this
                    // overload return null.
                    return null;
                }


            }
            return pathname;
        }





        public static string SaveFile(string name, byte[] b, string prefix = "")
        {
            lock (locker)
            {
                // The file name is prefix plus name, so prefix thumb_ and name a.png give
                // thumb_a.png in the internal cache; different URLs saved with the same prefix and
                // name map to one pathname.
                var pathname = PathUtility.GetAbsolutePath(DocumentPaths.InternalCachePath, prefix + name);

                try
                {
                    PathUtility.CreateFile(b, pathname);

                    return pathname;
                }
                catch (System.Exception)
                {
                }
            }
            // Reached when CreateFile throws; callers then skip recording the URL.
            return null;
        }

    }
}
