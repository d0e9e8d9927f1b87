// Stand-in for AndroidX: AndroidX.Activity, only the members the app calls.
namespace AndroidX.Activity;

using ILifecycleOwner = global::AndroidX.Lifecycle.ILifecycleOwner;
using Lifecycle = global::AndroidX.Lifecycle.Lifecycle;
using Object = global::Java.Lang.Object;

public abstract class OnBackPressedCallback : Object
{
    protected OnBackPressedCallback(bool enabled) { Enabled = enabled; }
    public virtual bool Enabled { get; set; }
    public abstract void HandleOnBackPressed();
    public virtual void Remove() => Dispatcher?.Remove(this);
    internal OnBackPressedDispatcher Dispatcher;
}
/// <summary>Back presses go to the last added enabled callback whose owner is started; else to the fallback.</summary>
public class OnBackPressedDispatcher : Object
{
    readonly List<(ILifecycleOwner Owner, OnBackPressedCallback Callback)> callbacks = new();
    readonly Action fallback;
    public OnBackPressedDispatcher(Action fallbackOnBackPressed) { fallback = fallbackOnBackPressed; }
    public virtual void AddCallback(OnBackPressedCallback callback) => AddCallback(null, callback);
    public virtual void AddCallback(ILifecycleOwner owner, OnBackPressedCallback callback) { callback.Dispatcher = this; callbacks.Add((owner, callback)); }
    internal void Remove(OnBackPressedCallback callback) => callbacks.RemoveAll(c => c.Callback == callback);
    public virtual bool HasEnabledCallbacks() => Active().Any();
    IEnumerable<OnBackPressedCallback> Active()
    {
        callbacks.RemoveAll(c => c.Owner?.Lifecycle.CurrentState == Lifecycle.State.Destroyed);
        return callbacks.AsEnumerable().Reverse().Where(c => c.Callback.Enabled && (c.Owner == null || c.Owner.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started))).Select(c => c.Callback);
    }
    public virtual void OnBackPressed()
    {
        var callback = Active().FirstOrDefault();
        if (callback != null) callback.HandleOnBackPressed();
        else fallback?.Invoke();
    }
}
/// <summary>The activity with a lifecycle and a back-press dispatcher (its fallback finishes the activity).</summary>
public class ComponentActivity : global::AndroidX.Core.App.ComponentActivity
{
    public ComponentActivity() { OnBackPressedDispatcher = new OnBackPressedDispatcher(FallbackOnBackPressed); }
    public OnBackPressedDispatcher OnBackPressedDispatcher { get; }
    public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();
    internal virtual void FallbackOnBackPressed() => Finish();
}
