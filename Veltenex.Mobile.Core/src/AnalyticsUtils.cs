/*
 * Records a login with an analytics backend. SetAnalytics sets the user id, the default parameters
 * and the login event, then SetAnalyticsUserProperties attaches per-user properties taken from the
 * arguments and from MAUI DeviceInfo.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Devices;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core
{
    public static class AnalyticsUtils
    {
        public static void SetAnalytics(IAnalytics analytics, string userName, string companyId, string preferredLanguage, string appVersion, bool locationPermission, bool isAutologin = false)
        {
            // The user id is the ToMd5 result of userName, while the plain userName still goes out
            // as a default parameter and as WW_UserName.
            analytics.SetUserId(userName.ToMd5());
            analytics.SetDefaultParameters(new Dictionary<string, string>
            {
                {"UserName", userName},
                {"CompanyId", companyId},
                {"OS", $"{DeviceInfo.Platform} {DeviceInfo.Version}" }
            });
            // isAutologin picks the event name: true logs WW_AutoLogin, and the default false logs
            // WW_Login.
            analytics.LogEvent(isAutologin ? "WW_AutoLogin" : "WW_Login");
            SetAnalyticsUserProperties(analytics, companyId, userName, preferredLanguage, appVersion, locationPermission);
        }

        static void SetAnalyticsUserProperties(IAnalytics analytics, string companyId, string userName, string preferredLanguage, string appVersion, bool locationPermission)
        {
            analytics.SetUserProperty("WW_PreferredLanguage", preferredLanguage);
            analytics.SetUserProperty("WW_CompanyId", companyId);
            analytics.SetUserProperty("WW_UserName", userName);
            // Interpolating the bool yields its ToString form, True or False.
            analytics.SetUserProperty("WW_LocationPermission", $"{locationPermission}");
            analytics.SetUserProperty("WW_OS", DeviceInfo.Platform.ToString());
            analytics.SetUserProperty("WW_DeviceModel", DeviceInfo.Model);
            analytics.SetUserProperty("WW_AppVersion", appVersion);
        }
    }
}
