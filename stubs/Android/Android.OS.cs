// Stand-in for Android: Android.OS, only the members the app calls, plus MainQueue, the one
// main-thread message queue that the host and tests run.
namespace Android.OS;

using System.Diagnostics;
using File = global::Java.IO.File;
using Locale = global::Java.Util.Locale;
using Object = global::Java.Lang.Object;

/// <summary>
/// The main thread's queue: Handler, Looper.MainLooper, View.Post, Activity.RunOnUiThread and the
/// main SynchronizationContext all post here. The thread that runs it (host or test) is the main thread.
/// </summary>
public static class MainQueue
{
    static readonly object gate = new();
    static readonly List<(long Due, long Seq, Action Action)> items = new();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static readonly AutoResetEvent signal = new(false);
    static long sequence;
    static int threadId;

    public static SynchronizationContext Context { get; } = new MainSynchronizationContext();
    public static bool IsMainThread => threadId == 0 || threadId == System.Environment.CurrentManagedThreadId;

    /// <summary>Makes the calling thread the main thread, with the main SynchronizationContext.</summary>
    public static void Install()
    {
        threadId = System.Environment.CurrentManagedThreadId;
        if (SynchronizationContext.Current != Context) SynchronizationContext.SetSynchronizationContext(Context);
    }

    public static void Post(Action action) => PostDelayed(action, 0);

    public static void PostDelayed(Action action, long delayMillis)
    {
        lock (gate) items.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), sequence++, action));
        signal.Set();
    }

    public static void Remove(Action action) { lock (gate) items.RemoveAll(i => i.Action == action); }

    /// <summary>Runs every message that is due, also those posted meanwhile; returns how many ran.</summary>
    public static int RunPending()
    {
        Install();
        var count = 0;
        while (true)
        {
            (long Due, long Seq, Action Action) next;
            lock (gate)
            {
                var now = clock.ElapsedMilliseconds;
                var due = items.Where(i => i.Due <= now).OrderBy(i => i.Due).ThenBy(i => i.Seq).ToList();
                if (due.Count == 0) return count;
                next = due[0];
                items.Remove(next);
            }
            count++;
            try { next.Action(); }
            catch (Exception e) when (global::Android.Runtime.AndroidEnvironment.Raise(e)) { }
        }
    }

    /// <summary>Runs messages until none is left, delayed ones included (waits for them), or the time is up.</summary>
    public static bool RunUntilIdle(int timeoutMillis = 10000) => RunUntil(() => { lock (gate) return items.Count == 0; }, timeoutMillis);

    /// <summary>Runs messages, waiting for new ones, until the condition holds or the time is up.</summary>
    public static bool RunUntil(Func<bool> condition, int timeoutMillis = 10000)
    {
        var end = clock.ElapsedMilliseconds + timeoutMillis;
        while (true)
        {
            RunPending();
            if (condition()) return true;
            long wait;
            lock (gate) wait = items.Count == 0 ? 20 : items.Min(i => i.Due) - clock.ElapsedMilliseconds;
            if (clock.ElapsedMilliseconds >= end) return false;
            signal.WaitOne((int)Math.Clamp(wait, 0, Math.Max(0, end - clock.ElapsedMilliseconds)));
        }
    }

    sealed class MainSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainQueue.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            MainQueue.Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
    }
}
public class BaseBundle : Object { }
public class Bundle : BaseBundle
{
    internal readonly Dictionary<string, object> Values = new();
    public Bundle() { }
    public Bundle(Bundle other) { if (other != null) foreach (var v in other.Values) Values[v.Key] = v.Value; }
    public virtual bool ContainsKey(string key) => Values.ContainsKey(key);
    public virtual ICollection<string> KeySet() => Values.Keys;
    public virtual bool IsEmpty => Values.Count == 0;
    public virtual object Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
    internal T Get<T>(string key, T fallback) => Values.TryGetValue(key, out var v) && v is T t ? t : fallback;
    public virtual bool GetBoolean(string key) => Get(key, false);
    public virtual bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
    public virtual int GetInt(string key) => Get(key, 0);
    public virtual int GetInt(string key, int defaultValue) => Get(key, defaultValue);
    public virtual long GetLong(string key) => Get(key, 0L);
    public virtual double GetDouble(string key) => Get(key, 0d);
    public virtual string GetString(string key) => Get<string>(key, null);
    public virtual string GetString(string key, string defaultValue) => Get(key, defaultValue);
    public virtual Bundle GetBundle(string key) => Get<Bundle>(key, null);
    public virtual void PutBoolean(string key, bool value) => Values[key] = value;
    public virtual void PutInt(string key, int value) => Values[key] = value;
    public virtual void PutLong(string key, long value) => Values[key] = value;
    public virtual void PutDouble(string key, double value) => Values[key] = value;
    public virtual void PutString(string key, string value) => Values[key] = value;
    public virtual void PutStringArray(string key, string[] value) => Values[key] = value;
    public virtual void PutBundle(string key, Bundle value) => Values[key] = value;
    public virtual void Remove(string key) => Values.Remove(key);
}
public class Handler : Object
{
    public Handler() { }
    /// <summary>
    /// The looper is ignored, so posts always go to MainQueue; Android runs them on the given
    /// looper's thread.
    /// </summary>
    public Handler(Looper looper) { }
    public virtual bool Post(Action action) { MainQueue.Post(action); return true; }
    public virtual bool Post(global::Java.Lang.IRunnable runnable) => Post(runnable.Run);
    public virtual bool PostDelayed(Action action, long delayMillis) { MainQueue.PostDelayed(action, delayMillis); return true; }
    public virtual bool PostDelayed(global::Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);
}
public class Looper : Object
{
    public static Looper MainLooper { get; } = new Looper();
    public static Looper MyLooper() => MainQueue.IsMainThread ? MainLooper : null;
    public virtual global::Java.Lang.Thread Thread => new MainThread();
    sealed class MainThread : global::Java.Lang.Thread
    {
        public override bool Equals(object obj) => obj is System.Threading.Thread t ? t.ManagedThreadId == System.Environment.CurrentManagedThreadId && MainQueue.IsMainThread : obj is MainThread;
        public override int GetHashCode() => 1;
    }
}
public class Build : Object
{
    public static string Brand => "generic";
    public static string Device => "generic";
    public static string Fingerprint => "generic/sdk/generic:14/stand-in:user/release-keys";
    public static string Manufacturer => "generic";
    public static string Model => "stand-in";
    public static string Product => "sdk";
    public static string Tags => "release-keys";
    public class VERSION : Object
    {
        /// <summary>
        /// Fixed at 34 here, where Android reports the device's level, so any SdkInt &gt;= check
        /// against the listed codes passes.
        /// </summary>
        public static BuildVersionCodes SdkInt => (BuildVersionCodes)34;
        public static string Release => "14";
    }
}
public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }
public class BatteryManager : Object
{
    /// <summary>
    /// Gives 100 for any id; Android returns the value of the requested battery property.
    /// </summary>
    public virtual int GetIntProperty(int id) => 100;
}
public enum BatteryProperty { Capacity = 4 }
public class LocaleList : Object
{
    /// <summary>
    /// The index is ignored and the default locale comes back; Android gives the locale at that
    /// position.
    /// </summary>
    public virtual Locale Get(int index) => Locale.Default;
}
public class ParcelFileDescriptor : Object
{
    ParcelFileDescriptor(string path) { Path = path; }
    public string Path { get; }
    /// <summary>
    /// The mode is ignored and no file is opened, only its path is kept; a missing file throws as
    /// in Android.
    /// </summary>
    public static ParcelFileDescriptor Open(File file, ParcelFileMode mode) =>
        file.Exists() ? new ParcelFileDescriptor(file.AbsolutePath) : throw new global::Java.IO.FileNotFoundException(file.Path);
}
public enum ParcelFileMode { ReadOnly = 268435456 }
public class SystemClock : Object
{
    public static long ElapsedRealtime() => System.Environment.TickCount64;
}
public abstract class VibrationEffect : Object
{
    /// <summary>
    /// Both arguments are ignored; Android throws IllegalArgumentException for a non-positive
    /// duration or an amplitude out of range.
    /// </summary>
    public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new OneShot();
    sealed class OneShot : VibrationEffect { }
}
/// <summary>The device has no vibrator; calls are accepted.</summary>
public abstract class Vibrator : Object
{
    public virtual bool HasVibrator => false;
    public virtual void Vibrate(VibrationEffect effect) { }
    public virtual void Vibrate(long milliseconds) { }
}
public class CancellationSignal : Object { }
public interface IBinder : global::Android.Runtime.IJavaObject { }
public interface IParcelable : global::Android.Runtime.IJavaObject { }
public sealed class Environment : Object { }
