// Stand-in for Android: Android.Views.Animations, only the members the app calls. Animations end
// as soon as they start: the listener hears start and end on the main queue.
namespace Android.Views.Animations;

using Context = global::Android.Content.Context;
using Object = global::Java.Lang.Object;

public class Animation : Object
{
    IAnimationListener listener;
    public virtual long Duration { get; set; }
    public virtual IInterpolator Interpolator { get; set; }
    public virtual bool FillAfter { get; set; }
    public virtual void SetAnimationListener(IAnimationListener listener) => this.listener = listener;
    internal void Run() => global::Android.OS.MainQueue.Post(() => { listener?.OnAnimationStart(this); listener?.OnAnimationEnd(this); });
    public interface IAnimationListener : global::Android.Runtime.IJavaObject
    {
        void OnAnimationStart(Animation animation);
        void OnAnimationEnd(Animation animation);
        void OnAnimationRepeat(Animation animation);
    }
}
public class TranslateAnimation : Animation
{
    public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
}
public class AnimationUtils : Object
{
    /// <summary>
    /// The id is not looked up: any id gives a plain Animation, where Android loads the resource
    /// and throws for an unknown id.
    /// </summary>
    public static Animation LoadAnimation(Context context, int id) => new Animation();
}
public interface IInterpolator : global::Android.Runtime.IJavaObject { }
public class BaseInterpolator : Object, IInterpolator { }
public class CycleInterpolator : BaseInterpolator
{
    public CycleInterpolator(float cycles) { }
}
