/*
 * Forwards analytics calls to Firebase Analytics, looking up the Firebase instance from the stored
 * application context on each call. Init must run before any other method so that Context is set.
 * String dictionaries are converted to Android bundles with ToBundle, and a null dictionary is
 * passed on as a null bundle.
 */
using Firebase.Analytics;
using Mobile.Core.Common.Droid.Extensions;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid;

public class Analytics : IAnalytics
{
    /// <summary>
    /// Null until Init assigns the application context. Every method passes it to
    /// FirebaseAnalytics.GetInstance.
    /// </summary>
    private Android.Content.Context Context;

    public void Init()
    {
        Context = Android.App.Application.Context;
    }
    
    public void LogEvent(string eventName, Dictionary<string, string> parameters = null)
    {
        FirebaseAnalytics.GetInstance(Context).LogEvent(eventName, parameters != null ? parameters.ToBundle() : null);
    }

    public void SetUserId(string userId)
    {
        FirebaseAnalytics.GetInstance(Context).SetUserId(userId);
    }

    public void SetUserProperty(string property, string value)
    {
        FirebaseAnalytics.GetInstance(Context).SetUserProperty(property, value);
    }

    public void SetDefaultParameters(Dictionary<string, string> parameters = null)
    {
        FirebaseAnalytics.GetInstance(Context).SetDefaultEventParameters(parameters != null ? parameters.ToBundle() : null);
    }
}
