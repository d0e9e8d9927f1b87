/*
 * Reports a device as rooted if the build tags contain "test-keys", if any listed su binary or
 * Superuser package exists, or if running which su prints anything. The checks run in that order
 * and stop at the first positive result.
 */
using System.IO;
using Android.OS;
using Java.IO;
using File = System.IO.File;

namespace Mobile.Core.Common.Droid.Utility;

public static class RootCheck
{
    public static bool IsDeviceRooted()
    {
        return HasTestKeys() || HasSuperUserFiles() || CanExecuteSuCmd();
    }

    private static bool HasTestKeys()
    {
        var tags = Build.Tags;
        return tags?.Contains("test-keys") == true;
    }

    private static bool HasSuperUserFiles()
    {
        var suPaths = new[]
        {
            "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su",
            "/system/xbin/su", "/data/local/xbin/su", "/data/local/bin/su",
            "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su",
        };

        foreach (var path in suPaths)
        {
            if (File.Exists(path))
            {
                return true;
            }
        }

        return false;
    }

    private static bool CanExecuteSuCmd()
    {
        Java.Lang.Process? process = null;
        try
        {
            // Any output from which means an su binary was found on the path; a Java exception
            // counts as not found, and the process is destroyed in every case.
            process = Java.Lang.Runtime.GetRuntime()?.Exec(new[] { "/system/xbin/which", "su" });
            using (StreamReader reader = new(process!.InputStream))
            {
                return !string.IsNullOrEmpty(reader.ReadToEnd());
            }
        }
        catch (Java.Lang.Throwable)
        {
            return false;
        }
        finally
        {
            process?.Destroy();
        }
    }
}
