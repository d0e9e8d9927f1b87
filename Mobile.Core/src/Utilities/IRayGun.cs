/*
 * Declares the crash-reporting contract. Init takes a key and a string-returning callback, and the
 * other overloads set the user or log and send exceptions, with optional names, descriptions or
 * string dictionaries attached.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Utilities
{
    public interface IRayGun
    {
        void Init(string key, Func<string> action);

        void SetRayGunUser(string user);

        void LogRayGunException(string exceptionName, string exceptionDesc);

        void LogRayGunException(Exception e, List<string> exceptionName = null, Dictionary<string, string> d = null);

        void RayGunSendException(Exception e, string exceptionName);

        void RayGunSendException(Exception e, string exceptionName, Dictionary<string, string> d);

        void RayGunSendException(Exception e, string exceptionName, string exceptionDesc);

        void LogRayGunSendInBackground(Exception e);
    }
}
