/*
 * Prunes cached files older than fifteen days from the OS cache, the external cache and three
 * legacy folders under the app directory. It also moves files out of two other legacy folders to
 * the locations PathUtility resolves for them. CleanUpAndroidCacheDirs runs these steps in order,
 * and each directory's processing sits inside its own try block, so an error is logged and the
 * remaining work still runs. ProcessDirectory walks a tree recursively and deletes only files.
 * MigrateFilesToAppStorage separately moves a single file into the internal cache unless it
 * already lies under one of the app's roots.
 */
using Android.App;
using Java.Lang;
using Mobile.Core.Utilities;
using System;
using Environment = System.Environment;

namespace Mobile.Core.Common.Droid
{
    public static class CleanUpDirectories
    {
        /// <summary>
        /// Both are resolved from TinyIoC when the class is first used, so IPathUtility and ILogger
        /// must be registered before then.
        /// </summary>
        public static IPathUtility PathUtility = TinyIoC.TinyIoCContainer.Current.Resolve<IPathUtility>();
        public static ILogger Logger = TinyIoC.TinyIoCContainer.Current.Resolve<ILogger>();

        public static void CleanUpAndroidCacheDirs()
        {
            CleanUpCacheDir();
            CleanUpExtCacheDir();
            CleanUpOldPaths();
        }
        public static void CleanUpCacheDir()
        {
            try
            {
                ProcessDirectory(PathUtility.OSCacheDirectory);
            }
            catch (System.Exception e)
            {
                Logger.Error(e);
            }
        }

        public static void CleanUpExtCacheDir()
        {
            try
            {
                // ExternalCacheDir can be null when external storage is unavailable; the resulting
                // exception is caught and logged like any other.
                ProcessDirectory(Application.Context.ExternalCacheDir.AbsolutePath);
            }
            catch (System.Exception e)
            {
                Logger.Error(e);
            }
        }

        public static void CleanUpOldPaths()
        {

            var oldPath = System.IO.Path.Combine(PathUtility.AppDirectory, DocumentPaths.InternalCacheExPath.GetStringValue());

            if (System.IO.Directory.Exists(oldPath))
            {
                try
                {
                    ProcessDirectory(oldPath);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                }
            }

            oldPath = System.IO.Path.Combine(PathUtility.AppDirectory, DocumentPaths.OldInternalCachePath.GetStringValue());

            if (System.IO.Directory.Exists(oldPath))
            {
                try
                {
                    ProcessDirectory(oldPath);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                }
            }

            oldPath = System.IO.Path.Combine(PathUtility.AppDirectory, DocumentPaths.PublicCachePath.GetStringValue());

            if (System.IO.Directory.Exists(oldPath))
            {
                try
                {
                    ProcessDirectory(oldPath);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                }
            }

            oldPath = System.IO.Path.Combine(PathUtility.AppDirectory, DocumentPaths.AlternatePublicPath.GetStringValue());

            if (System.IO.Directory.Exists(oldPath))
            {
                try
                {
                    // Files here are moved rather than pruned, each keeping its name, to where
                    // PathUtility resolves AlternatePublicPath; a failure stops the remaining
                    // moves for this folder.
                    var files = PathUtility.GetFilesInDirectory(oldPath);
                    foreach (var srcpath in files)
                    {
                        var filename = System.IO.Path.GetFileName(srcpath);
                        PathUtility.MoveFile(srcpath, DocumentPaths.AlternatePublicPath, filename);
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                }
            }

            oldPath = System.IO.Path.Combine(PathUtility.AppDirectory, DocumentPaths.PublicFormPath.GetStringValue());

            if (System.IO.Directory.Exists(oldPath))
            {
                try
                {
                    var files = PathUtility.GetFilesInDirectory(oldPath);
                    foreach (var srcpath in files)
                    {
                        var filename = System.IO.Path.GetFileName(srcpath);
                        PathUtility.MoveFile(srcpath, DocumentPaths.PublicFormPath, filename);
                    }

                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                }
            }
        }

        private static void ProcessDirectory(string targetDirectory)
        {
            // Process the list of files found in the directory.
            var fileEntries = PathUtility.GetFilesInDirectory(targetDirectory);
            foreach (string fileName in fileEntries)
            {
                // The -15 puts the cutoff fifteen days before now, so a file last modified 16 days
                // ago is deleted and one modified 10 days ago is kept.
                DeleteOldCachedFiles(fileName, -15);
            }

            // Recurse into subdirectories of this directory.
            string[] subdirectoryEntries = System.IO.Directory.GetDirectories(targetDirectory);
            foreach (string subdirectory in subdirectoryEntries)
            {
                // Recursion visits every level below the starting directory, and the directories
                // themselves are never deleted.
                ProcessDirectory(subdirectory);
            }
        }

        private static void DeleteOldCachedFiles(string filePath, int nday)
        {
            var strDate = PathUtility.GetFileLastModifiedDate(filePath);

            // A file with no known modification date is kept.
            if(strDate != null && strDate < DateTime.UtcNow.AddDays(nday) )
            {
                PathUtility.DeleteFile(filePath);
            }

        }

        public static string MigrateFilesToAppStorage(string origPath, ref bool migratedDir)
        {
            try
            {

                // Paths already under the app, public or OS cache roots are returned unchanged
                // with migratedDir false; this is a plain string prefix check.
                if (origPath.StartsWith(PathUtility.AppDirectory) ||
                        origPath.StartsWith(PathUtility.PublicDirectory) ||
                        origPath.StartsWith(PathUtility.OSCacheDirectory))
                {
                    migratedDir = false;
                    return origPath;
                }


                var filename = System.IO.Path.GetFileName(origPath);
                // Other files are moved into the internal cache under the same name, and the path
                // MoveFile returns replaces the original.
                var path = PathUtility.MoveFile(origPath, DocumentPaths.InternalCachePath, filename);

                migratedDir = true;
                return path;
            }
            catch (System.Exception e)
            {
                // On any failure the caller keeps the original path and migratedDir is false.
                migratedDir = false;
                Logger.Error(e);
                return origPath;
            }
        }

    }
}
