// Stand-in for Microsoft.Maui.Devices, Media, Storage and Networking (Essentials): device facts, pickers fed by the host, constant connectivity.
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => Name;
    }

    public interface IDeviceInfo
    {
        DevicePlatform Platform { get; }
        string VersionString { get; }
    }

    /// <summary>The app runs as the Android app; the OS version is the host's.</summary>
    public sealed class DeviceInfo : IDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfo();
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => Environment.OSVersion.Version;
        public static string VersionString => Version.ToString();
        public static string Model => Environment.MachineName;
        DevicePlatform IDeviceInfo.Platform => Platform;
        string IDeviceInfo.VersionString => VersionString;
    }

    public static class Vibration
    {
        public static void Vibrate(double duration)
        {
        }
    }
}

namespace Microsoft.Maui.Storage
{
    public class FileBase
    {
        public FileBase(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => FileTypes = fileTypes;
        public IDictionary<DevicePlatform, IEnumerable<string>> FileTypes { get; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    /// <summary>There is no one to pick: each pick takes the next path the host queued, or is cancelled (null) when none is.</summary>
    public static class FilePicker
    {
        public static Queue<string> Queued { get; } = new Queue<string>();

        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(Next());

        internal static FileResult Next()
        {
            lock (Queued)
                return Queued.TryDequeue(out var path) ? new FileResult(path) : null;
        }
    }
}

namespace Microsoft.Maui.Media
{
    public class MediaPickerOptions
    {
    }

    /// <summary>Captures and picks take the next path queued in FilePicker.Queued.</summary>
    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(FilePicker.Next());
        public static Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult(FilePicker.Next());
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(FilePicker.Next());
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public NetworkAccess NetworkAccess { get; init; }
    }

    /// <summary>The host is always online, so ConnectivityChanged is never raised.</summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }
}
