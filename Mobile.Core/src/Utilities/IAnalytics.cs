/*
 * Analytics contract: initialize, identify the user, set user properties and default parameters,
 * and log named events.
 */
using System.Collections.Generic;

namespace Mobile.Core.Utilities
{
    public interface IAnalytics
    {
        void LogEvent(string eventName, Dictionary<string, string> parameters = null);

        void SetUserId(string userId);

        void SetUserProperty(string property, string value);

        void SetDefaultParameters(Dictionary<string, string> parameters = null);

        void Init();
    }
}
