// Stand-in for AndroidX: AndroidX.Core.* (App, Content, Graphics.Drawable, Text, View, Widget), only the members the app calls.
namespace AndroidX.Core.App
{
    using Activity = global::Android.App.Activity;
    using ActivityThread = global::Android.App.ActivityThread;
    using Context = global::Android.Content.Context;
    using Lifecycle = global::AndroidX.Lifecycle.Lifecycle;
    using Notification = global::Android.App.Notification;
    using NotificationChannel = global::Android.App.NotificationChannel;
    using Object = global::Java.Lang.Object;
    using PendingIntent = global::Android.App.PendingIntent;

    /// <summary>
    /// Notification builders keep only the channel, texts, content intent and group, and drop icon,
    /// auto-cancel and group-summary calls. Notified items all go into one static table that every
    /// manager shares.
    /// </summary>
    public class ComponentActivity : Activity, global::AndroidX.Lifecycle.ILifecycleOwner
    {
        public virtual Lifecycle Lifecycle { get; } = new();
        internal override void Dispatch(ActivityThread.Lifecycle state)
        {
            Lifecycle.CurrentState = state switch
            {
                ActivityThread.Lifecycle.Created or ActivityThread.Lifecycle.Stopped => Lifecycle.State.Created,
                ActivityThread.Lifecycle.Started or ActivityThread.Lifecycle.Paused => Lifecycle.State.Started,
                ActivityThread.Lifecycle.Resumed => Lifecycle.State.Resumed,
                ActivityThread.Lifecycle.Destroyed => Lifecycle.State.Destroyed,
                _ => Lifecycle.State.Initialized,
            };
        }
    }
    public class ActivityCompat : global::AndroidX.Core.Content.ContextCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
    public class NotificationCompat : Object
    {
        public class Builder : Object
        {
            readonly NotificationCompatNotification notification = new();
            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }
            public virtual Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public virtual Builder SetContentText(string text) { notification.Text = text; return this; }
            public virtual Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public virtual Builder SetSmallIcon(int icon) => this;
            public virtual Builder SetAutoCancel(bool autoCancel) => this;
            public virtual Builder SetGroup(string groupKey) { notification.Group = groupKey; return this; }
            public virtual Builder SetGroupSummary(bool groupSummary) => this;
            /// <summary>
            /// Returns the same object on every call, so setters called after Build change a
            /// notification that was already built. AndroidX builds a new one each time.
            /// </summary>
            public virtual Notification Build() => notification;
        }
    }
    /// <summary>A notification's texts and the intent a tap on it sends.</summary>
    public sealed class NotificationCompatNotification : Notification
    {
        public string ChannelId, Title, Text, Group;
        public PendingIntent ContentIntent;
    }
    /// <summary>Posted notifications are kept in Notifications, by id.</summary>
    public class NotificationManagerCompat : Object
    {
        public static readonly Dictionary<int, Notification> Notifications = new();
        public static NotificationManagerCompat From(Context context) => new();
        /// <summary>
        /// Always true here, while AndroidX reports whether the user has turned the app's
        /// notifications off.
        /// </summary>
        public virtual bool AreNotificationsEnabled() => true;
        public virtual NotificationChannel GetNotificationChannel(string channelId) { lock (global::Android.App.NotificationManager.Channels) return global::Android.App.NotificationManager.Channels.GetValueOrDefault(channelId); }
        public virtual void Notify(int id, Notification notification) { lock (Notifications) Notifications[id] = notification; }
        public virtual void Cancel(int id) { lock (Notifications) Notifications.Remove(id); }
    }
}
namespace AndroidX.Core.Content
{
    using ColorStateList = global::Android.Content.Res.ColorStateList;
    using Context = global::Android.Content.Context;
    using Drawable = global::Android.Graphics.Drawables.Drawable;
    using File = global::Java.IO.File;
    using IExecutor = global::Java.Util.Concurrent.IExecutor;
    using Object = global::Java.Lang.Object;
    using Permission = global::Android.Content.PM.Permission;
    using Uri = global::Android.Net.Uri;

    public class ContextCompat : Object
    {
        public static int GetColor(Context context, int id) => context.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => new(context.GetColor(id));
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        public static IExecutor GetMainExecutor(Context context) => MainExecutor.Instance;
        sealed class MainExecutor : Object, IExecutor
        {
            public static readonly MainExecutor Instance = new();
            public void Execute(global::Java.Lang.IRunnable command) => global::Android.OS.MainQueue.Post(command.Run);
        }
    }
    /// <summary>Shares a file by its own path.</summary>
    public class FileProvider : global::Android.Content.ContentProvider
    {
        /// <summary>
        /// Gives a file URI and ignores the authority, while AndroidX returns a content URI under
        /// that authority.
        /// </summary>
        public static Uri GetUriForFile(Context context, string authority, File file) => Uri.FromFile(file);
    }
}
namespace AndroidX.Core.Content.PM
{
    public class PackageInfoCompat : global::Java.Lang.Object
    {
        public static long GetLongVersionCode(global::Android.Content.PM.PackageInfo info) => info.LongVersionCode;
    }
}
namespace AndroidX.Core.Content.Resources
{
    public class ResourcesCompat : global::Java.Lang.Object
    {
        public static int GetColor(global::Android.Content.Res.Resources res, int id, global::Android.Content.Res.Resources.Theme theme) => res.GetColor(id, theme);
    }
}
namespace AndroidX.Core.Graphics.Drawable
{
    public class DrawableCompat : global::Java.Lang.Object
    {
        public static global::Android.Graphics.Drawables.Drawable Wrap(global::Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(global::Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
    }
}
namespace AndroidX.Core.Text
{
    public static class TextUtilsCompat { }
}
namespace AndroidX.Core.View
{
    public class ViewCompat : global::Java.Lang.Object
    {
        public static void SetBackground(global::Android.Views.View view, global::Android.Graphics.Drawables.Drawable background) => view.Background = background;
    }
}
namespace AndroidX.Core.Widget
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using PopupWindow = global::Android.Widget.PopupWindow;
    using View = global::Android.Views.View;

    public class NestedScrollView : global::Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        /// <summary>
        /// Drops attrs, unlike AndroidX, which passes them on to its base view.
        /// </summary>
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context) { }
        /// <summary>
        /// Scrolls nothing and always reports true.
        /// </summary>
        public virtual bool FullScroll(int direction) => true;
        public virtual void SmoothScrollTo(int x, int y) { }
    }
    public class PopupWindowCompat : global::Java.Lang.Object
    {
        /// <summary>
        /// Ignores gravity, which AndroidX passes on to the popup.
        /// </summary>
        public static void ShowAsDropDown(PopupWindow popup, View anchor, int xoff, int yoff, int gravity) => popup.ShowAsDropDown(anchor, xoff, yoff);
    }
}
