// Stand-in for Android: Android.App, only the members the app calls, plus ActivityThread (the
// activity stack) and Shown (what the app showed: toasts, snackbars, dialogs, implicit intents).
namespace Android.App;

using Bundle = global::Android.OS.Bundle;
using Button = global::Android.Widget.Button;
using ConfigChanges = global::Android.Content.PM.ConfigChanges;
using Configuration = global::Android.Content.Res.Configuration;
using Context = global::Android.Content.Context;
using ContextThemeWrapper = global::Android.Views.ContextThemeWrapper;
using ContextWrapper = global::Android.Content.ContextWrapper;
using DatePicker = global::Android.Widget.DatePicker;
using DialogClickEventArgs = global::Android.Content.DialogClickEventArgs;
using IDialogInterface = global::Android.Content.IDialogInterface;
using IDialogInterfaceOnCancelListener = global::Android.Content.IDialogInterfaceOnCancelListener;
using IDialogInterfaceOnClickListener = global::Android.Content.IDialogInterfaceOnClickListener;
using IDialogInterfaceOnDismissListener = global::Android.Content.IDialogInterfaceOnDismissListener;
using IMenu = global::Android.Views.IMenu;
using IMenuItem = global::Android.Views.IMenuItem;
using Intent = global::Android.Content.Intent;
using IRunnable = global::Java.Lang.IRunnable;
using IWindowManager = global::Android.Views.IWindowManager;
using JniHandleOwnership = global::Android.Runtime.JniHandleOwnership;
using LayoutInflater = global::Android.Views.LayoutInflater;
using LinearLayout = global::Android.Widget.LinearLayout;
using ListView = global::Android.Widget.ListView;
using MainQueue = global::Android.OS.MainQueue;
using MenuBuilder = global::AndroidX.AppCompat.View.Menu.MenuBuilder;
using MenuInflater = global::Android.Views.MenuInflater;
using MotionEvent = global::Android.Views.MotionEvent;
using Object = global::Java.Lang.Object;
using Permission = global::Android.Content.PM.Permission;
using ScreenOrientation = global::Android.Content.PM.ScreenOrientation;
using TextView = global::Android.Widget.TextView;
using View = global::Android.Views.View;
using ViewGroup = global::Android.Views.ViewGroup;
using Window = global::Android.Views.Window;

/// <summary>What the app showed, for a host or test to read.</summary>
public static class Shown
{
    public static readonly List<string> Toasts = new();
    public static readonly List<string> Snackbars = new();
    public static readonly List<Dialog> Dialogs = new();
    public static readonly List<global::Android.Widget.ListPopupWindow> Popups = new();
    /// <summary>Intents for other apps (dialer, maps, browser, mail …): they are the result.</summary>
    public static readonly List<Intent> Intents = new();
    public static void Clear() { Toasts.Clear(); Snackbars.Clear(); Dialogs.Clear(); Popups.Clear(); Intents.Clear(); }
}

/// <summary>The activity stack: starts activities for explicit intents and runs their lifecycle.</summary>
public static class ActivityThread
{
    static readonly List<Activity> stack = new();
    public static IReadOnlyList<Activity> Activities => stack;
    public static Activity Current => stack.LastOrDefault(a => !a.IsFinishing);

    /// <summary>Explicit intents start their activity on the main queue (a receiver gets it at once); others are recorded.</summary>
    public static void Start(Intent intent, Activity caller, int requestCode)
    {
        var type = intent.ComponentType;
        // An intent with no component is only recorded here; Android resolves it to another app's
        // activity, or throws ActivityNotFoundException when none matches.
        if (type == null) { lock (Shown.Intents) Shown.Intents.Add(intent); return; }
        // A receiver's OnReceive runs at once on the calling thread with the application context;
        // Android delivers a broadcast later on the app's main thread.
        if (typeof(global::Android.Content.BroadcastReceiver).IsAssignableFrom(type))
        {
            ((global::Android.Content.BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
            return;
        }
        MainQueue.Post(() => Launch(type, intent, caller, requestCode));
    }

    static void Launch(Type type, Intent intent, Activity caller, int requestCode)
    {
        if ((intent.Flags & global::Android.Content.ActivityFlags.ClearTop) != 0 && stack.FindLastIndex(a => a.GetType() == type && !a.IsFinishing) is var at && at >= 0)
        {
            foreach (var above in stack.Skip(at + 1).Reverse().ToList()) Remove(above);
            if ((intent.Flags & global::Android.Content.ActivityFlags.SingleTop) != 0)
            {
                var existing = stack[at];
                existing.NewIntent(intent);
                existing.Move(Lifecycle.Resumed);
                return;
            }
            Remove(stack[at]);
        }
        var previous = Current;
        previous?.Move(Lifecycle.Paused);
        var activity = (Activity)Activator.CreateInstance(type);
        activity.Intent = intent;
        activity.Caller = requestCode >= 0 ? caller : null;
        activity.RequestCode = requestCode;
        stack.Add(activity);
        activity.Move(Lifecycle.Resumed);
        previous?.Move(Lifecycle.Stopped);
    }

    internal static void Finish(Activity activity) => MainQueue.Post(() =>
    {
        if (!stack.Contains(activity)) return;
        var wasTop = Current == activity || stack.LastOrDefault() == activity;
        activity.Move(Lifecycle.Paused);
        stack.Remove(activity);
        var next = Current;
        if (activity.Caller != null && stack.Contains(activity.Caller)) activity.Caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
        if (wasTop) next?.Move(Lifecycle.Resumed);
        activity.Move(Lifecycle.Destroyed);
    });

    static void Remove(Activity activity) { activity.Move(Lifecycle.Destroyed); stack.Remove(activity); }

    internal enum Lifecycle { None, Created, Started, Resumed, Paused, Stopped, Destroyed }
}

public class Activity : ContextThemeWrapper
{
    ActivityThread.Lifecycle state;
    MenuBuilder optionsMenu;
    public Activity() { Window = new Window(this); }
    protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

    internal Activity Caller;
    internal int RequestCode = -1;
    internal Result ResultCode = Result.Canceled;
    internal Intent ResultData;

    public virtual Intent Intent { get; set; } = new Intent();
    public virtual Window Window { get; }
    public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
    public virtual MenuInflater MenuInflater => new MenuInflater(this);
    public virtual IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
    public virtual Application Application => (Application)Application.Context;
    public virtual string Title { get; set; }
    public virtual ScreenOrientation RequestedOrientation { get; set; }
    public virtual bool IsFinishing { get; private set; }
    public virtual bool IsDestroyed => state == ActivityThread.Lifecycle.Destroyed;
    internal bool IsResumed => state == ActivityThread.Lifecycle.Resumed;
    internal bool IsStarted => state is ActivityThread.Lifecycle.Started or ActivityThread.Lifecycle.Resumed or ActivityThread.Lifecycle.Paused;
    /// <summary>The options menu, built when the activity first resumes and on InvalidateOptionsMenu.</summary>
    public IMenu OptionsMenu => optionsMenu;

    /// <summary>Moves through Android's lifecycle calls up to (or down to) the given state.</summary>
    internal void Move(ActivityThread.Lifecycle target)
    {
        while (state != target && state != ActivityThread.Lifecycle.Destroyed)
        {
            switch (state)
            {
                case ActivityThread.Lifecycle.None:
                    // savedInstanceState is always null, because this stub never recreates an
                    // activity with saved state as Android does after a configuration change or
                    // process death.
                    state = ActivityThread.Lifecycle.Created; OnCreate(null); OnPostCreate(null); break;
                case ActivityThread.Lifecycle.Created or ActivityThread.Lifecycle.Stopped:
                    if (target == ActivityThread.Lifecycle.Destroyed) { state = target; OnDestroy(); break; }
                    if (state == ActivityThread.Lifecycle.Stopped) OnRestart();
                    state = ActivityThread.Lifecycle.Started; OnStart(); break;
                case ActivityThread.Lifecycle.Started:
                    if (target is ActivityThread.Lifecycle.Stopped or ActivityThread.Lifecycle.Destroyed) { state = ActivityThread.Lifecycle.Stopped; OnStop(); break; }
                    state = ActivityThread.Lifecycle.Resumed; OnResume(); OnPostResume();
                    if (optionsMenu == null) InvalidateOptionsMenu();
                    break;
                case ActivityThread.Lifecycle.Resumed:
                    state = ActivityThread.Lifecycle.Paused; OnPause(); break;
                case ActivityThread.Lifecycle.Paused:
                    if (target == ActivityThread.Lifecycle.Resumed) { state = target; OnResume(); OnPostResume(); break; }
                    state = ActivityThread.Lifecycle.Stopped; OnStop(); break;
            }
            Dispatch(state);
        }
    }
    /// <summary>After each lifecycle step: fragment hosts move their fragments along.</summary>
    internal virtual void Dispatch(ActivityThread.Lifecycle state) { }
    internal void NewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

    protected virtual void OnCreate(Bundle savedInstanceState) { }
    protected virtual void OnPostCreate(Bundle savedInstanceState) { }
    protected virtual void OnStart() { }
    protected virtual void OnRestart() { }
    protected virtual void OnResume() { }
    protected virtual void OnPostResume() { }
    protected virtual void OnPause() { }
    protected virtual void OnStop() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnNewIntent(Intent intent) { }
    protected virtual void OnActivityResult(int requestCode, [global::Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
    public virtual void OnBackPressed() => Finish();
    public virtual void OnConfigurationChanged(Configuration newConfig) { }
    public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
    public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
    public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [global::Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
    public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);

    public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
    public View FindViewById(int id) => Window.DecorView.FindViewById(id);
    public T RequireViewById<T>(int id) where T : View => Window.DecorView.RequireViewById<T>(id);
    ViewGroup Content => (ViewGroup)Window.DecorView.FindViewById(global::Android.Resource.Id.Content);
    public virtual void SetContentView(int layoutResID) { Content.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Content, true); }
    public virtual void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }

    /// <summary>Builds the options menu on the main queue: the activity's, then its fragments' items.</summary>
    public virtual void InvalidateOptionsMenu() => MainQueue.Post(() =>
    {
        if (IsDestroyed) return;
        var menu = new MenuBuilder(item => OnOptionsItemSelected(item) || DispatchFragmentsOptionsItemSelected(item));
        if (OnCreateOptionsMenu(menu)) { DispatchFragmentsCreateOptionsMenu(menu); OnPrepareOptionsMenu(menu); DispatchFragmentsPrepareOptionsMenu(menu); }
        optionsMenu = menu;
        OptionsMenuBuilt(menu);
    });
    internal virtual void OptionsMenuBuilt(MenuBuilder menu) { }
    internal virtual void DispatchFragmentsCreateOptionsMenu(IMenu menu) { }
    internal virtual void DispatchFragmentsPrepareOptionsMenu(IMenu menu) { }
    internal virtual bool DispatchFragmentsOptionsItemSelected(IMenuItem item) => false;

    public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; ActivityThread.Finish(this); }
    public virtual void SetResult(Result resultCode) => SetResult(resultCode, null);
    public virtual void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
    public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.Start(intent, this, requestCode);
    public virtual void RunOnUiThread(Action action) { if (MainQueue.IsMainThread) action(); else MainQueue.Post(action); }
    public virtual void RunOnUiThread(IRunnable action) => RunOnUiThread(action.Run);
    /// <summary>The stand-in device grants every permission; the result comes on the main queue.</summary>
    public virtual void RequestPermissions(string[] permissions, int requestCode) =>
        MainQueue.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
    /// <summary>
    /// Always false in this stub; Android returns true after the user has denied the permission
    /// without choosing not to be asked again.
    /// </summary>
    public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;
    /// <summary>
    /// Returns true and changes nothing; on Android the task goes to the background, so the
    /// activity is paused and stopped.
    /// </summary>
    public virtual bool MoveTaskToBack(bool nonRoot) => true;
    /// <summary>
    /// Empty: this stub runs no transition animation.
    /// </summary>
    public virtual void OverridePendingTransition(int enterAnim, int exitAnim) { }
}
public class Application : ContextWrapper
{
    static Context current;
    /// <summary>
    /// Each constructed Application becomes the static Context here; Android has one application
    /// object per process.
    /// </summary>
    public Application() { current = this; }
    protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }
    /// <summary>The application's context (a plain Application until the app's own is created).</summary>
    public static Context Context => current ??= new Application();
    public virtual void OnCreate() { }
    public virtual void OnTerminate() { }
}
public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

[AttributeUsage(AttributeTargets.Class)]
public class ActivityAttribute : Attribute
{
    public string Label { get; set; }
    public bool MainLauncher { get; set; }
    public string Name { get; set; }
    public int Theme { get; set; }
    public bool Exported { get; set; }
    public bool NoHistory { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
    public ScreenOrientation ScreenOrientation { get; set; }
    public global::Android.Views.SoftInput WindowSoftInputMode { get; set; }
    public global::Android.Content.PM.LaunchMode LaunchMode { get; set; }
}
[AttributeUsage(AttributeTargets.Class)]
public class ApplicationAttribute : Attribute
{
    public string Label { get; set; }
    public string Name { get; set; }
    public bool Debuggable { get; set; }
    public bool AllowBackup { get; set; }
    public bool UsesCleartextTraffic { get; set; }
}
/// <summary>A background component the system creates from the manifest (the host starts it).</summary>
public abstract class Service : ContextWrapper
{
    protected Service() : base(Application.Context) { }
    public virtual void OnCreate() { }
}
[AttributeUsage(AttributeTargets.Class)]
public class ServiceAttribute : Attribute
{
    public string Name { get; set; }
    public bool Exported { get; set; }
}
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class IntentFilterAttribute : Attribute
{
    public IntentFilterAttribute(string[] actions) { Actions = actions; }
    public string[] Actions { get; }
    public string[] Categories { get; set; }
    public string DataScheme { get; set; }
}
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
public class MetaDataAttribute : Attribute
{
    public MetaDataAttribute(string name) { Name = name; }
    public string Name { get; }
    public string Value { get; set; }
    public string Resource { get; set; }
}

public class Dialog : Object, IDialogInterface
{
    bool created, cancelable = true;
    IDialogInterfaceOnCancelListener cancelListener;
    IDialogInterfaceOnDismissListener dismissListener;
    public Dialog(Context context) : this(context, 0) { }
    public Dialog(Context context, int themeResId) { Context = context; Window = new Window(context); }
    protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context, 0) { this.cancelable = cancelable; if (cancelHandler != null) CancelEvent += cancelHandler; }
    protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context, 0) { this.cancelable = cancelable; this.cancelListener = cancelListener; }
    protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : this(Application.Context, 0) { }

    public event EventHandler ShowEvent;
    public event EventHandler DismissEvent;
    public event EventHandler CancelEvent;
    public Context Context { get; }
    public virtual Window Window { get; }
    public virtual LayoutInflater LayoutInflater => LayoutInflater.From(Context);
    public virtual bool IsShowing { get; private set; }
    protected ViewGroup Content => (ViewGroup)Window.DecorView.FindViewById(global::Android.Resource.Id.Content);

    protected virtual void OnCreate(Bundle savedInstanceState) { }
    protected virtual void OnStart() { }
    protected virtual void OnStop() { }
    void EnsureCreated() { if (created) return; created = true; OnCreate(null); }
    public virtual void Create() => EnsureCreated();
    /// <summary>Shows the dialog and records it in Shown.Dialogs.</summary>
    public virtual void Show()
    {
        EnsureCreated();
        if (IsShowing) return;
        IsShowing = true;
        OnStart();
        lock (Shown.Dialogs) Shown.Dialogs.Add(this);
        ShowEvent?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Empty in this stub, so the dialog stays showing; Android's Hide hides its window without
    /// dismissing it.
    /// </summary>
    public virtual void Hide() { }
    public virtual void Dismiss()
    {
        if (!IsShowing) return;
        IsShowing = false;
        OnStop();
        DismissEvent?.Invoke(this, EventArgs.Empty);
        dismissListener?.OnDismiss(this);
    }
    public virtual void Cancel()
    {
        cancelListener?.OnCancel(this);
        CancelEvent?.Invoke(this, EventArgs.Empty);
        Dismiss();
    }
    public virtual void OnBackPressed() { if (cancelable) Cancel(); }
    public virtual void SetCancelable(bool flag) => cancelable = flag;
    /// <summary>
    /// Ignored: this stub never cancels a dialog on an outside touch, which Android does when this
    /// is set to true.
    /// </summary>
    public virtual void SetCanceledOnTouchOutside(bool cancel) { }
    public virtual void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
    public virtual void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
    /// <summary>
    /// Ignored by the base dialog here, so no title is shown; Android's Dialog shows it in the
    /// window's title. AlertDialog overrides this.
    /// </summary>
    public virtual void SetTitle(string title) { }
    /// <summary>
    /// Always true and the feature is ignored; Android applies it to the window and throws if it is
    /// called after content has been added.
    /// </summary>
    public virtual bool RequestWindowFeature(int featureId) => true;
    public virtual void SetContentView(int layoutResID) { Content.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Content, true); }
    public virtual void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
    public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
    public View FindViewById(int id) => Window.DecorView.FindViewById(id);
    public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);
}

/// <summary>The title, message, items, custom view and buttons of an alert; a button or item click runs its handler and dismisses.</summary>
sealed class AlertController
{
    readonly Dictionary<int, (string Text, Action<IDialogInterface, int> Handler)> buttons = new();
    readonly Dictionary<int, Button> buttonViews = new();
    public string Title, Message;
    public int IconId;
    public View View;
    public string[] Items;
    public Action<IDialogInterface, int> ItemsHandler;
    public int CheckedItem = -2;
    public bool Cancelable = true;
    public ListView ListView { get; private set; }

    public void SetButton(int which, string text, Action<IDialogInterface, int> handler) => buttons[which] = (text, handler);
    public static Action<IDialogInterface, int> Handler(EventHandler<DialogClickEventArgs> handler) => handler == null ? null : (d, w) => handler(d, new DialogClickEventArgs(w));
    public static Action<IDialogInterface, int> Handler(IDialogInterfaceOnClickListener listener) => listener == null ? null : listener.OnClick;
    public Button GetButton(int which) => buttonViews.TryGetValue(which, out var b) ? b : null;

    /// <summary>Puts the alert's views in the dialog's content.</summary>
    public void Install(Dialog dialog, ViewGroup content)
    {
        var context = dialog.Context;
        var root = new LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Vertical };
        if (Title != null) root.AddView(new TextView(context) { Id = 16908310, Text = Title });
        if (Message != null) root.AddView(new TextView(context) { Id = 16908299, Text = Message });
        if (Items != null)
        {
            ListView = new ListView(context) { Id = 16908298 };
            ListView.Adapter = new global::Android.Widget.ArrayAdapter<string>(context, global::Android.Resource.Layout.SimpleListItem1, Items);
            ListView.ItemClick += (s, e) => { if (CheckedItem > -2) CheckedItem = e.Position; ItemsHandler?.Invoke(dialog, e.Position); if (CheckedItem == -2) dialog.Dismiss(); };
            root.AddView(ListView);
        }
        if (View != null) { (View.Parent as ViewGroup)?.RemoveView(View); root.AddView(View); }
        foreach (var (which, id) in new[] { (-1, 16908313), (-2, 16908314), (-3, 16908315) })
        {
            if (!buttons.TryGetValue(which, out var b)) continue;
            var button = new Button(context) { Id = id, Text = b.Text };
            button.Click += (s, e) => { b.Handler?.Invoke(dialog, which); dialog.Dismiss(); };
            buttonViews[which] = button;
            root.AddView(button);
        }
        content.AddView(root);
        dialog.SetCancelable(Cancelable);
    }
}
public class AlertDialog : Dialog
{
    internal AlertController Alert = new();
    protected AlertDialog(Context context) : base(context) { }
    protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
    protected override void OnCreate(Bundle savedInstanceState) => Alert.Install(this, Content);
    public virtual Button GetButton(int whichButton) => Alert.GetButton(whichButton);
    public virtual ListView ListView => Alert.ListView;
    public virtual void SetMessage(string message) => Alert.Message = message;
    public override void SetTitle(string title) => Alert.Title = title;
    public virtual void SetView(View view) => Alert.View = view;
    public virtual void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => Alert.SetButton(whichButton, text, AlertController.Handler(listener));
    public virtual void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton(whichButton, text, AlertController.Handler(handler));
    public virtual void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);
    public virtual void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);
    public virtual void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);

    public class Builder : Object
    {
        readonly AlertController alert = new();
        public Builder(Context context) : this(context, 0) { }
        public Builder(Context context, int themeResId) { Context = context; }
        public Context Context { get; }
        public virtual Builder SetTitle(string title) { alert.Title = title; return this; }
        public virtual Builder SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
        public virtual Builder SetMessage(string message) { alert.Message = message; return this; }
        public virtual Builder SetMessage(int messageId) => SetMessage(Context.GetString(messageId));
        /// <summary>
        /// The icon id is kept but Install never shows it; Android's builder shows the icon beside
        /// the title.
        /// </summary>
        public virtual Builder SetIcon(int iconId) { alert.IconId = iconId; return this; }
        public virtual Builder SetView(View view) { alert.View = view; return this; }
        public virtual Builder SetCancelable(bool cancelable) { alert.Cancelable = cancelable; return this; }
        public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { alert.SetButton(-1, text, AlertController.Handler(handler)); return this; }
        public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { alert.SetButton(-2, text, AlertController.Handler(handler)); return this; }
        public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { alert.SetButton(-3, text, AlertController.Handler(handler)); return this; }
        public virtual Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { alert.Items = items; alert.ItemsHandler = AlertController.Handler(handler); return this; }
        public virtual AlertDialog Create() => new AlertDialog(Context) { Alert = alert };
        public virtual AlertDialog Show() { var d = Create(); d.Show(); return d; }
    }
}
public class TimePickerDialog : AlertDialog
{
    /// <summary>
    /// is24HourView is ignored: the time is always typed as HH:mm in one text field, while
    /// Android's picker shows a 12- or 24-hour clock.
    /// </summary>
    public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
    {
        // The picker's keyboard input mode: one field (android:id/input) holding HH:mm.
        input = new global::Android.Widget.EditText(context) { Id = 16908297 };
        input.AfterTextChanged += (s, e) => { if (TimeSpan.TryParse(input.Text, out var t)) (HourOfDay, Minute) = (t.Hours, t.Minutes); };
        UpdateTime(hourOfDay, minute);
        SetView(input);
        Alert.SetButton(-1, "OK", (d, w) => callBack?.Invoke(this, new TimeSetEventArgs(HourOfDay, Minute)));
        Alert.SetButton(-2, "Cancel", null);
    }
    readonly global::Android.Widget.EditText input;
    /// <summary>The time shown, which OK reports.</summary>
    public int HourOfDay { get; private set; }
    public int Minute { get; private set; }
    public virtual void UpdateTime(int hourOfDay, int minuteOfHour) => input.Text = $"{hourOfDay:00}:{minuteOfHour:00}";
    public class TimeSetEventArgs : EventArgs
    {
        public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
        public int HourOfDay { get; }
        public int Minute { get; }
    }
}
/// <summary>As on Android, the dialog is its buttons' listener: positive reports the picked date.</summary>
public class DatePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
{
    readonly IOnDateSetListener listener;
    public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
    {
        this.listener = listener;
        DatePicker = new DatePicker(context);
        DatePicker.UpdateDate(year, month, dayOfMonth);
        SetView(DatePicker);
        SetButton(-1, "OK", this);
        Alert.SetButton(-2, "Cancel", null);
    }
    public virtual void OnClick(IDialogInterface dialog, int which)
    {
        if (which == -1) listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
    }
    public virtual DatePicker DatePicker { get; }
    public virtual void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);
    public interface IOnDateSetListener : global::Android.Runtime.IJavaObject
    {
        void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
    }
}

public class Notification : Object { }
public class NotificationChannel : Object
{
    public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
    public string Id { get; }
    public string Name { get; }
    public virtual NotificationImportance Importance { get; set; }
    public virtual NotificationVisibility LockscreenVisibility { get; set; }
    /// <summary>
    /// Both are ignored here; Android's channel keeps the vibration setting and pattern for its
    /// notifications.
    /// </summary>
    public virtual void EnableVibration(bool vibration) { }
    public virtual void SetVibrationPattern(long[] vibrationPattern) { }
}
public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
public enum NotificationVisibility { Public = 1 }
public class NotificationManager : Object
{
    internal static readonly Dictionary<string, NotificationChannel> Channels = new();
    /// <summary>
    /// Replaces any channel with the same id outright; on Android re-creating an existing channel
    /// keeps most of its settings and only updates a few fields such as its name and description.
    /// </summary>
    public virtual void CreateNotificationChannel(NotificationChannel channel) { lock (Channels) Channels[channel.Id] = channel; }
}
public class PendingIntent : Object
{
    PendingIntent(Intent intent, int requestCode) { Intent = intent; RequestCode = requestCode; }
    public Intent Intent { get; }
    public int RequestCode { get; }
    /// <summary>
    /// Context and flags are ignored and a new object is returned each time; on Android
    /// UpdateCurrent, CancelCurrent and OneShot change how an existing matching pending intent is
    /// reused or cancelled.
    /// </summary>
    public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, requestCode);
    public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, requestCode);
    public virtual void Send() => ActivityThread.Start(Intent, null, -1);
    /// <summary>
    /// Two pending intents match here on request code and component type alone, so AlarmManager.Set
    /// replaces on that; Android also compares the intent's action, data, type and categories (not
    /// its extras).
    /// </summary>
    public override bool Equals(object obj) => obj is PendingIntent p && p.RequestCode == RequestCode && p.Intent.ComponentType == Intent.ComponentType;
    public override int GetHashCode() => RequestCode;
}
[Flags]
public enum PendingIntentFlags { Immutable = 67108864, UpdateCurrent = 134217728, CancelCurrent = 268435456, OneShot = 1073741824 }
/// <summary>Keeps the alarms set; the stand-in clock never fires them (PendingIntent.Send does).</summary>
public class AlarmManager : Object
{
    public static readonly List<(long TriggerAtMillis, PendingIntent Operation)> Alarms = new();
    public virtual void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) { lock (Alarms) { Alarms.RemoveAll(a => a.Operation.Equals(operation)); Alarms.Add((triggerAtMillis, operation)); } }
    public virtual void Cancel(PendingIntent operation) { lock (Alarms) Alarms.RemoveAll(a => a.Operation.Equals(operation)); }
}
public enum AlarmType { RtcWakeup = 0 }
