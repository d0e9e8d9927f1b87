/*
 * Reports device and app identity. The constructor reads this app's PackageInfo once, and the
 * version properties are formatted from that cached object. DeviceId queries the secure Android ID
 * setting again on each access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AndroidX.Core.Content.PM;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.Extensions;

namespace Mobile.Core.Common.Droid.Services
{
    public class SupportInformation : ISupportInformation
    {
        private readonly global::Android.Content.PM.PackageInfo packageInfo;

        public SupportInformation()
        {
            // API 33 and later use the PackageInfoFlags overload, and older levels use the
            // int-flags overload. In both cases 0 asks for no extra package details.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 33)
            {
                packageInfo = global::Android.App.Application.Context.PackageManager?.GetPackageInfo(global::Android.App.Application.Context.PackageName, global::Android.Content.PM.PackageManager.PackageInfoFlags.Of(0));
            }
            else
            {
                packageInfo = global::Android.App.Application.Context.PackageManager.GetPackageInfo(global::Android.App.Application.Context.PackageName, 0);
            }
        }

        public string DeviceId => global::Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
        public string VersionName => packageInfo.VersionName;

        /// <summary>
        /// Produces text such as "2.1.0 (57)": the version name followed by the long version code
        /// in parentheses.
        /// </summary>
        public string FullVersionName => $"{packageInfo.VersionName} ({PackageInfoCompat.GetLongVersionCode(packageInfo)})";
        public string VersionCode => String.Format($"{PackageInfoCompat.GetLongVersionCode(packageInfo)}");
    }
}
