// Stand-in for Android: Android.Content.PM, only the members the app calls.
namespace Android.Content.PM;

using Intent = global::Android.Content.Intent;
using Object = global::Java.Lang.Object;

public class PackageItemInfo : Object
{
    public virtual int Icon { get; set; }
    public virtual string Name { get; set; }
}
public class ApplicationInfo : PackageItemInfo { }
public class PackageInfo : Object
{
    public virtual string PackageName { get; set; }
    public virtual string VersionName { get; set; }
    public virtual long LongVersionCode { get; set; }
}
public class ResolveInfo : Object { }
public enum PackageInfoFlags { Activities = 1, MetaData = 128 }
/// <summary>The app's own package: version from the manifest values the host sets.</summary>
public class PackageManager : Object
{
    public const int PermissionGranted = 0, PermissionDenied = -1;
    public const string FeatureFingerprint = "android.hardware.fingerprint", FeatureFace = "android.hardware.biometrics.face";
    /// <summary>The stand-in device has none of the optional hardware (camera, fingerprint reader …).</summary>
    public virtual bool HasSystemFeature(string featureName) => false;
    public static string VersionName { get; set; } = "1.0";
    public static long VersionCode { get; set; } = 1;
    /// <summary>
    /// Any package name gets a PackageInfo built from the static version values here, where Android
    /// throws NameNotFoundException for a package that is not installed.
    /// </summary>
    public virtual PackageInfo GetPackageInfo(string packageName, global::Android.Content.PM.PackageInfoFlags flags) => new PackageInfo { PackageName = packageName, VersionName = VersionName, LongVersionCode = VersionCode };
    public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (global::Android.Content.PM.PackageInfoFlags)flags.Value);
    /// <summary>No other app is installed to answer a query.</summary>
    public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, global::Android.Content.PM.PackageInfoFlags flags) => new List<ResolveInfo>();
    public sealed class PackageInfoFlags : Object
    {
        PackageInfoFlags(long value) { Value = value; }
        public long Value { get; }
        public static PackageInfoFlags Of(long value) => new PackageInfoFlags(value);
    }
}
public enum Permission { Denied = -1, Granted = 0 }
public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6, FullSensor = 10 }
[Flags]
public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
