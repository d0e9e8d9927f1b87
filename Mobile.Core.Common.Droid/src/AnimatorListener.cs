/*
 * Bridges Animator lifecycle callbacks and ValueAnimator per-frame updates to optional C#
 * delegates, so one object can be registered as both listener and update listener. Each callback
 * forwards its animator unchanged and does nothing when the matching delegate is unset.
 */
using Android.Animation;
using Android.Runtime;

namespace Mobile.Core.Common.Droid;

public class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener, ValueAnimator.IAnimatorUpdateListener
{
    public Action<Animator> OnCancel { get; set; }
    public Action<Animator> OnEnd { get; set; }
    public Action<Animator> OnRepeat { get; set; }
    public Action<Animator> OnStart { get; set; }
    public Action<ValueAnimator> OnUpdate { get; set; }

    public void OnAnimationCancel(Animator animation)
    {
        OnCancel?.Invoke(animation);
    }

    public void OnAnimationEnd(Animator animation)
    {
        OnEnd?.Invoke(animation);
    }

    public void OnAnimationRepeat(Animator animation)
    {
        OnRepeat?.Invoke(animation);
    }

    public void OnAnimationStart(Animator animation)
    {
        OnStart?.Invoke(animation);
    }

    /// <summary>
    /// Runs on every animation frame, so the OnUpdate handler should stay cheap.
    /// </summary>
    public void OnAnimationUpdate(ValueAnimator animation)
    {
        OnUpdate?.Invoke(animation);
    }
}
