/*
 * Starts a phone call or an SMS to a number through IntentActionsUtility, using the current
 * activity.
 */
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Actions;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid.Utility;

public class UserContactUtil : IUserContactUtils
{
    /// <summary>
    /// Returns false when IsEmpty reports the number empty or when there is no current activity.
    /// True only means the request was handed off, not that a call took place.
    /// </summary>
    public bool MakeCallTo(string mobileNumber)
    {
        var canMakeCall = true;
        if (!mobileNumber.IsEmpty())
        {
            if (Platform.CurrentActivity is { } currentActivity)
            {
                IntentActionsUtility.CallCustomer(mobileNumber, currentActivity);
            }
            else
            {
                canMakeCall = false;
            }
        }
        else
        {
            canMakeCall = false;
        }

        return canMakeCall;
    }

    public bool SendSmsTo(string mobileNumber)
    {
        var canSendSMS = true;
        if (!mobileNumber.IsEmpty())
        {
            if (Platform.CurrentActivity is { } currentActivity)
            {
                IntentActionsUtility.SendSms(mobileNumber, currentActivity);
            }
            else
            {
                canSendSMS = false;
            }
        }
        else
        {
            canSendSMS = false;
        }

        return canSendSMS;
    }
}
