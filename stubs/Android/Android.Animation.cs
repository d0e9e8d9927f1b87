// Stand-in for Android: Android.Animation, only the members the app calls.
namespace Android.Animation;

using Object = global::Java.Lang.Object;

public class LayoutTransition : Object
{
    /// <summary>
    /// Empty here; Android's enables animations of this change type.
    /// </summary>
    public virtual void EnableTransitionType(LayoutTransitionType transitionType) { }
}
public enum LayoutTransitionType { Changing = 4 }
public class Animator : Object
{
    public interface IAnimatorListener : global::Android.Runtime.IJavaObject
    {
        void OnAnimationStart(Animator animation);
        void OnAnimationEnd(Animator animation);
        void OnAnimationCancel(Animator animation);
        void OnAnimationRepeat(Animator animation);
    }
}
public class ValueAnimator : Animator
{
    public interface IAnimatorUpdateListener : global::Android.Runtime.IJavaObject
    {
        void OnAnimationUpdate(ValueAnimator animation);
    }
}
