/*
 * Two activity bases, one with a view model and one without, that set the window's Secure flag
 * after base creation when EnableScreenCapturing is false; that flag keeps the window out of
 * screenshots and screen recordings.
 */
using Android.OS;
using Android.Views;
using Mobile.Core.Mvvm.Common.ViewModels;

namespace Mobile.Core.Mvvm.Droid.Views.Activities
{
    public abstract class BaseSecureActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (EnableScreenCapturing == false)
            {
                // When Window is null, no flag is set.
                Window?.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            }
        }
    }

    public abstract class BaseSecureActivity<TViewModel> : BaseActivity<TViewModel>
        where TViewModel : PageViewModel
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (EnableScreenCapturing == false)
            {
                Window?.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            }
        }
    }
}
