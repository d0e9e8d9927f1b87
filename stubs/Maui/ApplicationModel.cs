// Stand-in for Microsoft.Maui.ApplicationModel (Essentials): main thread, launcher, permissions, app info on a plain .NET host.
namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        /// <summary>The host's main-thread context; when unset the caller's context is used, and with none the action runs inline.</summary>
        public static SynchronizationContext Context { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            // With a context set, the action is always posted, even from the main thread, where
            // MAUI runs it inline.
            var context = Context ?? SynchronizationContext.Current;
            if (context == null)
                action();
            else
                context.Post(_ => action(), null);
        }
    }

    public static class Launcher
    {
        /// <summary>Every URI the app asked to open, in order.</summary>
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task<bool> OpenAsync(Uri uri)
        {
            lock (Opened)
                Opened.Add(uri);
            // No app is launched; MAUI hands the URI to another app.
            return Task.FromResult(true);
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        /// <summary>The answer of every check and request; the host may change it.</summary>
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        /// <summary>
        /// Every permission type gets the same Status and no prompt is shown, unlike MAUI.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(Status);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(Status);

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class Microphone : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class PostNotifications : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public static class AppInfo
    {
        /// <summary>
        /// Empty here; MAUI opens the app's settings page.
        /// </summary>
        public static void ShowSettingsUI()
        {
        }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0.0";
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        /// <summary>Every e-mail the app asked to compose, in order.</summary>
        public static List<EmailMessage> Composed { get; } = new List<EmailMessage>();

        public static Task ComposeAsync(EmailMessage message)
        {
            // The message is only recorded; no mail composer opens as it does in MAUI.
            lock (Composed)
                Composed.Add(message);
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareFile : Microsoft.Maui.Storage.FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>Every share the app asked for, in order.</summary>
        public static List<ShareFileRequest> Requests { get; } = new List<ShareFileRequest>();

        public static Task RequestAsync(ShareFileRequest request)
        {
            lock (Requests)
                Requests.Add(request);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static string Text { get; private set; }

        public static Task SetTextAsync(string text)
        {
            // Kept in memory only, not on the system clipboard.
            Text = text;
            return Task.CompletedTask;
        }
    }
}
