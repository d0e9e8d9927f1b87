// Stand-in for Android: Android.Content, only the members the app calls. Files live under
// Context.DataDirectory (ANDROID_DATA_DIR, else a folder in the temp directory).
namespace Android.Content;

using System.Text.Json;
using ApplicationInfo = global::Android.Content.PM.ApplicationInfo;
using Bundle = global::Android.OS.Bundle;
using File = global::Java.IO.File;
using ICursor = global::Android.Database.ICursor;
using Object = global::Java.Lang.Object;
using PackageManager = global::Android.Content.PM.PackageManager;
using Permission = global::Android.Content.PM.Permission;
using Resources = global::Android.Content.Res.Resources;
using TypedArray = global::Android.Content.Res.TypedArray;
using Uri = global::Android.Net.Uri;

public abstract class Context : Object
{
    public const string AlarmService = "alarm";
    public const string BatteryService = "batterymanager";
    public const string ConnectivityService = "connectivity";
    public const string InputMethodService = "input_method";
    public const string LayoutInflaterService = "layout_inflater";
    public const string LocationService = "location";
    public const string NotificationService = "notification";
    public const string VibratorService = "vibrator";
    public const string WindowService = "window";
    static readonly Resources.Theme theme = new();
    static readonly Dictionary<string, Object> services = new();

    /// <summary>The package (from the manifest); the host sets it.</summary>
    public static string DefaultPackageName { get; set; } = "app";
    /// <summary>Where the app's files, caches and preferences live.</summary>
    public static string DataDirectory { get; set; } = Environment.GetEnvironmentVariable("ANDROID_DATA_DIR") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data");

    static File Dir(string name) => new File(Directory.CreateDirectory(System.IO.Path.Combine(DataDirectory, name)).FullName);

    public virtual Context ApplicationContext => (Context)global::Android.App.Application.Context ?? this;
    public virtual ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();
    public virtual File FilesDir => Dir("files");
    public virtual File CacheDir => Dir("cache");
    public virtual File ExternalCacheDir => Dir("external/cache");
    public virtual File GetExternalFilesDir(string type) => Dir("external/files" + (type == null ? "" : "/" + type));
    public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
    public virtual PackageManager PackageManager { get; } = new PackageManager();
    public virtual string PackageName => DefaultPackageName;
    public virtual Resources Resources => Resources.System;
    public virtual Resources.Theme Theme => theme;
    public virtual int GetColor(int id) => Resources.GetColor(id);
    public virtual string GetString(int id) => Resources.GetString(id);
    public virtual string GetString(int id, params object[] formatArgs) => Resources.GetString(id, formatArgs);
    public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(System.IO.Path.Combine(Dir("shared_prefs").Path, name + ".json"));
    public virtual TypedArray ObtainStyledAttributes(int resid, int[] attrs) => Theme.ObtainStyledAttributes(resid, attrs);
    public virtual Stream OpenFileInput(string name)
    {
        var path = System.IO.Path.Combine(FilesDir.Path, name);
        return System.IO.File.Exists(path) ? System.IO.File.OpenRead(path) : throw new global::Java.IO.FileNotFoundException(path);
    }
    public virtual Stream OpenFileOutput(string name, FileCreationMode mode) => System.IO.File.Create(System.IO.Path.Combine(FilesDir.Path, name));
    /// <summary>
    /// Every permission reads as granted here, while Android gives Denied for a runtime permission
    /// the user has not granted.
    /// </summary>
    public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

    public virtual Object GetSystemService(string name)
    {
        if (name == LayoutInflaterService) return global::Android.Views.LayoutInflater.From(this);
        lock (services)
        {
            if (services.TryGetValue(name, out var service)) return service;
            return services[name] = name switch
            {
                AlarmService => new global::Android.App.AlarmManager(),
                BatteryService => new global::Android.OS.BatteryManager(),
                ConnectivityService => new global::Android.Net.ConnectivityManager(),
                InputMethodService => new global::Android.Views.InputMethods.InputMethodManager(),
                LocationService => new global::Android.Locations.LocationManager(),
                NotificationService => new global::Android.App.NotificationManager(),
                VibratorService => new NoVibrator(),
                WindowService => new global::Android.Views.WindowManager(),
                _ => null,
            };
        }
    }
    sealed class NoVibrator : global::Android.OS.Vibrator { }

    /// <summary>An explicit intent starts its activity (or broadcast receiver); any other is recorded in Shown.Intents.</summary>
    public virtual void StartActivity(Intent intent) => global::Android.App.ActivityThread.Start(intent, this as global::Android.App.Activity, -1);
    public virtual void SendBroadcast(Intent intent) => global::Android.App.ActivityThread.Start(intent, null, -1);
}
public class ContextWrapper : Context
{
    public ContextWrapper() { }
    /// <summary>
    /// The base context is only stored: members such as FilesDir or GetSystemService do not pass
    /// through to it, unlike Android's ContextWrapper, which delegates every call to its base.
    /// </summary>
    public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
    public virtual Context BaseContext { get; protected set; }
    /// <summary>
    /// An empty body: the theme stays the shared one every context returns, whereas Android
    /// switches this context to the given style.
    /// </summary>
    public virtual void SetTheme(int resid) { }
}
public class ComponentName : Object
{
    public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
    public string PackageName { get; }
    public string ClassName { get; }
}
public class Intent : Object
{
    public const string ActionDial = "android.intent.action.DIAL";
    public const string ActionMain = "android.intent.action.MAIN";
    public const string ActionSend = "android.intent.action.SEND";
    public const string ActionSendto = "android.intent.action.SENDTO";
    public const string ActionView = "android.intent.action.VIEW";
    public const string CategoryLauncher = "android.intent.category.LAUNCHER";
    public const string ExtraEmail = "android.intent.extra.EMAIL";
    public const string ExtraSubject = "android.intent.extra.SUBJECT";
    public const string ExtraText = "android.intent.extra.TEXT";
    public Intent() { }
    public Intent(string action) { Action = action; }
    public Intent(string action, Uri uri) { Action = action; Data = uri; }
    public Intent(Context packageContext, Type type) { ComponentType = type; }
    public Intent(Intent other) { Action = other.Action; Data = other.Data; Type = other.Type; Flags = other.Flags; ComponentType = other.ComponentType; Extras.Values.Clear(); foreach (var v in other.Extras.Values) Extras.Values[v.Key] = v.Value; }
    /// <summary>The activity or receiver class of an explicit intent.</summary>
    public Type ComponentType { get; set; }
    public virtual string Action { get; set; }
    public virtual Uri Data { get; set; }
    public virtual string Type { get; set; }
    public virtual ActivityFlags Flags { get; set; }
    public virtual Bundle Extras { get; } = new Bundle();
    public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    public virtual Intent SetType(string type) { Type = type; return this; }
    public virtual Intent SetAction(string action) { Action = action; return this; }
    public virtual Intent SetData(Uri data) { Data = data; return this; }
    public virtual Intent SetDataAndType(Uri data, string type) { Data = data; Type = type; return this; }
    public virtual bool HasExtra(string name) => Extras.ContainsKey(name);
    public virtual bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
    public virtual int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
    public virtual double GetDoubleExtra(string name, double defaultValue) => Extras.ContainsKey(name) ? Extras.GetDouble(name) : defaultValue;
    public virtual string GetStringExtra(string name) => Extras.Get(name)?.ToString();
    public virtual string[] GetStringArrayExtra(string name) => Extras.Get(name) as string[];
    public virtual IList<string> GetStringArrayListExtra(string name) => Extras.Get(name) as IList<string>;
    public virtual Bundle GetBundleExtra(string name) => Extras.GetBundle(name);
    Intent Put(string name, object value) { Extras.Values[name] = value; return this; }
    public virtual Intent PutExtra(string name, string value) => Put(name, value);
    public virtual Intent PutExtra(string name, int value) => Put(name, value);
    public virtual Intent PutExtra(string name, long value) => Put(name, value);
    public virtual Intent PutExtra(string name, bool value) => Put(name, value);
    public virtual Intent PutExtra(string name, double value) => Put(name, value);
    public virtual Intent PutExtra(string name, string[] value) => Put(name, value);
    public virtual Intent PutExtra(string name, Bundle value) => Put(name, value);
    public virtual Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value);
    /// <summary>Every intent has a handler on the stand-in device.</summary>
    public virtual ComponentName ResolveActivity(PackageManager pm) => new ComponentName(Context.DefaultPackageName, ComponentType?.FullName ?? Action);
    public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type} cmp={ComponentType?.Name} }}";
}
public enum ActivityFlags { GrantReadUriPermission = 1, NewDocument = 524288, ClearTop = 67108864, NewTask = 268435456, SingleTop = 536870912 }
public enum FileCreationMode { Private = 0 }
public abstract class BroadcastReceiver : Object
{
    public abstract void OnReceive(Context context, Intent intent);
}
[AttributeUsage(AttributeTargets.Class)]
public class BroadcastReceiverAttribute : Attribute
{
    public bool Enabled { get; set; }
    public bool Exported { get; set; }
    public string Name { get; set; }
}
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class IntentFilterAttribute : Attribute
{
    public IntentFilterAttribute(string[] actions) { Actions = actions; }
    public string[] Actions { get; }
    public string[] Categories { get; set; }
    public string DataScheme { get; set; }
}
/// <summary>Reads files named by file:// URIs or plain paths; a single-row cursor gives their name and size.</summary>
public class ContentResolver : Object
{
    /// <summary>
    /// A content URI is not resolved through a provider as Android does; its path part is looked up
    /// as a local file path.
    /// </summary>
    public virtual Stream OpenInputStream(Uri uri) => System.IO.File.Exists(uri.Path) ? System.IO.File.OpenRead(uri.Path) : throw new global::Java.IO.FileNotFoundException(uri.ToString());
    public virtual ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
        System.IO.File.Exists(uri.Path) ? new global::Android.Database.RowCursor(new() { ["_display_name"] = System.IO.Path.GetFileName(uri.Path), ["_size"] = new FileInfo(uri.Path).Length.ToString() }) : null;
}
public class ContentProvider : Object { }
public class ActivityNotFoundException : global::Java.Lang.RuntimeException
{
    public ActivityNotFoundException(string message) : base(message) { }
}
public interface IDialogInterface : global::Android.Runtime.IJavaObject
{
    void Cancel();
    void Dismiss();
}
public interface IDialogInterfaceOnClickListener : global::Android.Runtime.IJavaObject
{
    void OnClick(IDialogInterface dialog, int which);
}
public interface IDialogInterfaceOnCancelListener : global::Android.Runtime.IJavaObject
{
    void OnCancel(IDialogInterface dialog);
}
public interface IDialogInterfaceOnDismissListener : global::Android.Runtime.IJavaObject
{
    void OnDismiss(IDialogInterface dialog);
}
public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }
public class DialogClickEventArgs : EventArgs
{
    public DialogClickEventArgs(int which) { Which = which; }
    public int Which { get; }
}
public interface ISharedPreferences : global::Android.Runtime.IJavaObject
{
    ISharedPreferencesEditor Edit();
    bool Contains(string key);
    bool GetBoolean(string key, bool defValue);
    int GetInt(string key, int defValue);
    long GetLong(string key, long defValue);
    float GetFloat(string key, float defValue);
    string GetString(string key, string defValue);
}
public interface ISharedPreferencesEditor : global::Android.Runtime.IJavaObject
{
    void Apply();
    bool Commit();
    ISharedPreferencesEditor Clear();
    ISharedPreferencesEditor PutBoolean(string key, bool value);
    ISharedPreferencesEditor PutInt(string key, int value);
    ISharedPreferencesEditor PutLong(string key, long value);
    ISharedPreferencesEditor PutFloat(string key, float value);
    ISharedPreferencesEditor PutString(string key, string value);
    ISharedPreferencesEditor Remove(string key);
}
/// <summary>Preferences kept in a JSON file, one per name.</summary>
sealed class SharedPreferences : Object, ISharedPreferences
{
    static readonly Dictionary<string, SharedPreferences> open = new();
    readonly string path;
    Dictionary<string, JsonElement> values;
    SharedPreferences(string path)
    {
        this.path = path;
        values = System.IO.File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(path)) : new();
    }
    public static SharedPreferences Open(string path) { lock (open) return open.TryGetValue(path, out var p) ? p : open[path] = new SharedPreferences(path); }
    T Get<T>(string key, T defValue) { lock (this) return values.TryGetValue(key, out var v) ? v.Deserialize<T>() : defValue; }
    public bool Contains(string key) { lock (this) return values.ContainsKey(key); }
    public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
    public int GetInt(string key, int defValue) => Get(key, defValue);
    public long GetLong(string key, long defValue) => Get(key, defValue);
    public float GetFloat(string key, float defValue) => Get(key, defValue);
    public string GetString(string key, string defValue) => Get(key, defValue);
    public ISharedPreferencesEditor Edit() => new Editor(this);

    sealed class Editor : Object, ISharedPreferencesEditor
    {
        readonly SharedPreferences owner;
        readonly Dictionary<string, object> changes = new();
        bool clear;
        public Editor(SharedPreferences owner) { this.owner = owner; }
        ISharedPreferencesEditor Put(string key, object value) { changes[key] = value; return this; }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
        public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
        public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
        public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
        public ISharedPreferencesEditor Remove(string key) => Put(key, null);
        public ISharedPreferencesEditor Clear() { clear = true; return this; }
        /// <summary>
        /// Writes the file at once on the calling thread, where Android's Apply returns after
        /// updating memory and writes to disk in the background.
        /// </summary>
        public void Apply() => Commit();
        public bool Commit()
        {
            lock (owner)
            {
                if (clear) owner.values.Clear();
                foreach (var c in changes)
                    if (c.Value == null) owner.values.Remove(c.Key);
                    else owner.values[c.Key] = JsonSerializer.SerializeToElement(c.Value);
                System.IO.File.WriteAllText(owner.path, JsonSerializer.Serialize(owner.values));
            }
            return true;
        }
    }
}
