/*
 * Shows in-app notification banners on the current activity. The three public methods differ only
 * in background color and persistence, and all of them go through Show. Show builds the text, maps
 * the timeout and creates the InAppNotification on the UI thread; with no current activity nothing
 * is shown.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Utilities.InAppNotification;

namespace Mobile.Core.Common.Droid.Utility;

/// <summary>
/// Android implementation of IInAppNotificationService: shows an InAppNotification banner on the
/// current activity, in the container view whose id is the identifier (the content view when
/// none is given).
/// </summary>
public class InAppNotificationService : IInAppNotificationService
{
    public void SetInAppNotificationError(string message, int? identifier = null, string boldMsgToPrepend = null, InAppNotificationTimeOut inAppNotificationTimeOut = InAppNotificationTimeOut.Default)
    {
        Show(message, identifier, boldMsgToPrepend, inAppNotificationTimeOut, Resource.Color.inAppNotificationError, false);
    }

    public void SetInAppNotificationSuccess(string message, int? identifier = null, string boldMsgToPrepend = null, InAppNotificationTimeOut inAppNotificationTimeOut = InAppNotificationTimeOut.Default)
    {
        Show(message, identifier, boldMsgToPrepend, inAppNotificationTimeOut, Resource.Color.successGreen, false);
    }

    /// <summary>
    /// The login screen's error banner has no close button.
    /// </summary>
    public void SetInAppNotificationErrorLogin(string message, int? identifier = null, string boldMsgToPrepend = null, InAppNotificationTimeOut inAppNotificationTimeOut = InAppNotificationTimeOut.Default)
    {
        Show(message, identifier, boldMsgToPrepend, inAppNotificationTimeOut, Resource.Color.inAppNotificationError, true);
    }

    private static void Show(string message, int? identifier, string boldMsgToPrepend, InAppNotificationTimeOut timeOut, int colorResourceId, bool isPersistent)
    {
        // The activity is read once and captured, so the banner goes to the activity that was
        // current at call time.
        var activity = Platform.CurrentActivity;
        if (activity is null)
        {
            return;
        }

        // Example: bold part "Error:" and message "Upload failed" give "Error: Upload failed"; the
        // bold part is also passed on separately to SetBoldedText.
        var text = boldMsgToPrepend.IsEmpty() ? message : $"{boldMsgToPrepend} {message}";
        // The timeout is mapped by member name, so every InAppNotificationTimeOut member needs an
        // AppearTimeSeconds member of the same name, or Enum.Parse throws.
        activity.EnsureInvokeOnUIThread(() => new InAppNotification(activity, identifier ?? Android.Resource.Id.Content)
            .SetMessage(text)
            .SetBoldedText(boldMsgToPrepend)
            .SetBackgroundColor(colorResourceId)
            .SetIsPersistent(isPersistent)
            .SetAppearTimeout(Enum.Parse<InAppNotification.AppearTimeSeconds>(timeOut.ToString()))
            .Show());
    }
}
