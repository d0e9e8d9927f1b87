/*
 * Plays a keyboard-tap haptic on a view that the caller stores beforehand.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using Application = Android.App.Application;
using Vibrator = Android.OS.Vibrator;

namespace Mobile.Core.Common.Droid.Utility;

public class HapticService : IHapticService
{
    private View? _view;

    public void SetFeedbackView(View view)
    {
        _view = view;
    }

    /// <summary>
    /// SetFeedbackView must have been called first, because this uses the stored view.
    /// </summary>
    public void LightTapHaptic()
    {
        _view.PerformHapticFeedback(FeedbackConstants.KeyboardTap);
    }
}
