/*
 * Declares the app logging contract, built on NLog's LogLevel. It has lifecycle calls, setters for
 * the user id and install id, write methods for each level that take text plus params arguments,
 * and accessors for the log file path, the archive path and the last log lines.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace Mobile.Core.Utilities
{
    public interface ILogger
    {
        /// <summary>
        /// Because of the Obsolete attribute, each call to Log raises a compiler warning; use Info
        /// instead.
        /// </summary>
        [Obsolete("Log is deprecated, please use Info instead.")]
        void Log(string text, params object[] args);
        string GetLogFilePath();
        string GetArchiveLogFilePath();
        List<string> GetLastLogLines();
        void SetMinLogLevel(LogLevel level);
        void SetUserId(string userId);
        void SetUniqueInstallId(Guid? uniqueInstallId);
        void Start();
        void Shutdown();
        void Enable();
        void Disable();
        void Trace(string text, params object[] args);
        void Debug(string text, params object[] args);
        void Info(string text, params object[] args);
        void Warn(string text, params object[] args);
        void Error(Exception e);
        void Error(string text, params object[] args);
        /// <summary>
        /// Error has three overloads: exception only, text with arguments, or text with an
        /// exception plus arguments.
        /// </summary>
        void Error(string text, Exception e, params object[] args);
        void Fatal(string text, params object[] args);
        void Flush();
    }
}
