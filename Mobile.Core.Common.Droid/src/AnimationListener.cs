/*
 * Adapts the Java view-animation listener interface to settable C# delegates, so callers can
 * handle an Animation's start, repeat and end with lambdas; any callback left null is ignored.
 */
using Android.Runtime;
using Android.Views.Animations;

namespace Mobile.Core.Common.Droid;

public class AnimationListener : Java.Lang.Object, Animation.IAnimationListener
{
    public Action<Animation> OnEnd { get; set; }
    public Action<Animation> OnRepeat { get; set; }
    public Action<Animation> OnStart { get; set; }
    public void OnAnimationEnd(Animation animation)
    {
        OnEnd?.Invoke(animation);
    }

    public void OnAnimationRepeat(Animation animation)
    {
        OnRepeat?.Invoke(animation);
    }

    public void OnAnimationStart(Animation animation)
    {
        OnStart?.Invoke(animation);
    }
}
