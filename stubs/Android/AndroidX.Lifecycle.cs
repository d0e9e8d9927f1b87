// Stand-in for AndroidX: AndroidX.Lifecycle, only the members the app calls.
namespace AndroidX.Lifecycle;

using Object = global::Java.Lang.Object;

public interface ILifecycleOwner : global::Android.Runtime.IJavaObject
{
    Lifecycle Lifecycle { get; }
}
public class Lifecycle : Object
{
    public virtual State CurrentState { get; internal set; } = State.Initialized;
    public sealed class State
    {
        readonly int order;
        State(int order) { this.order = order; }
        public static State Destroyed { get; } = new(0);
        public static State Initialized { get; } = new(1);
        public static State Created { get; } = new(2);
        public static State Started { get; } = new(3);
        public static State Resumed { get; } = new(4);
        public bool IsAtLeast(State state) => order >= state.order;
    }
}
public interface IObserver : global::Android.Runtime.IJavaObject
{
    void OnChanged(Object value);
}
public class LiveData : Object
{
    readonly List<IObserver> observers = new();
    Object value;
    public virtual Object Value { get => value; protected set { this.value = value; foreach (var o in observers.ToList()) o.OnChanged(value); } }
    /// <summary>
    /// The owner is ignored, so observers hear changes at once, unlike AndroidX, which delivers
    /// only while the owner is at least started.
    /// </summary>
    public virtual void Observe(ILifecycleOwner owner, IObserver observer) { observers.Add(observer); if (value != null) observer.OnChanged(value); }
    public virtual void RemoveObserver(IObserver observer) => observers.Remove(observer);
}
