using Android.OS;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.Bindings.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings
{
    /// <summary>
    /// A binding whose target updates run on the UI thread: at once when already there, else
    /// posted to the main looper.
    /// </summary>
    public class AndroidBindingDescription<TTarget, TSource> : BaseBindingDescription<TTarget, TSource>
        where TTarget : class
    {
        public AndroidBindingDescription(IBindingDescriptionSet<TSource> set, IBindingContextOwner owner, TTarget target)
            : base(set, owner, target)
        {
        }

        protected override void RunOnTargetThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
                return;
            }

            new Handler(Looper.MainLooper).Post(action);
        }
    }
}
