/*
 * Opens the form viewer like its base and, when EnableScreenCapturing is off, marks the window
 * secure so screenshots and screen recordings are blocked.
 */
using Android.OS;
using Android.Views;

namespace Mobile.Core.Forms.Droid;

public abstract class BaseSecureFormViewer : BaseFormViewer
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        if (!EnableScreenCapturing)
        {
            Window?.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }
    }
}
