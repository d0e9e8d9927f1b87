/*
 * Reports whether the device looks like an emulator by matching Build fingerprint, model,
 * manufacturer, product, brand and device strings against emulator markers; any single match
 * returns true.
 */
using Android.OS;

namespace Mobile.Core.Common.Droid.Utility;

public static class EmulatorUtility
{
    public static bool IsEmulator()
    {
        return Build.Fingerprint.StartsWith("generic")
               || Build.Fingerprint.StartsWith("unknown")
               || Build.Model.Contains("google_sdk")
               || Build.Model.Contains("Emulator")
               || Build.Model.Contains("Android SDK built for x86")
               || Build.Manufacturer.Contains("Genymotion")
               || Build.Product == "google_sdk"
               || Build.Product.Contains("sdk_gphone64_x86_64")
               || Build.Product.Contains("sdk_gphone_x86")
               || (Build.Brand.StartsWith("generic") && Build.Device.StartsWith("generic"));
    }
}
