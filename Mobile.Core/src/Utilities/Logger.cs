/*
 * Wraps NLog for the app. On construction it makes sure the log file and its single archive file
 * exist in the database folder. It then installs a configuration with two Info-level targets: an
 * in-memory buffer of the latest 150 lines and a file that rolls into the archive above 500000
 * bytes. Each line carries a timestamp, minutes since the elapsed-time renderer was created, the
 * level, and this instance's install id and user id, read as each line is written. Start builds
 * and installs a fresh configuration in place of the current one.
 */
using NLog;
using NLog.Targets;
using NLog.Config;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using NLog.Layouts;
using NLog.LayoutRenderers;

namespace Mobile.Core.Utilities
{
    public class Logger : ILogger
    {
        private NLog.Logger log;
        LoggingConfiguration config;

        const string LogFileName = "ww_log.txt";
        const string ArchiveLogFileName = "ww_log_1.txt";

        /// <summary>
        /// Computed on each access, so PathUtility must be set before the first use.
        /// </summary>
        string LogPath => PathUtility.GetAbsolutePath(DocumentPaths.Database, LogFileName);

        string ArchivePath => PathUtility.GetAbsolutePath(DocumentPaths.Database, ArchiveLogFileName);

        IPathUtility PathUtility;

        string UserId;

        Guid? UniqueInstallId;

        public void SetUserId(string userId)
        {
            UserId = userId;
        }

        public void SetUniqueInstallId(Guid? uniqueInstallId)
        {
            UniqueInstallId = uniqueInstallId;
        }

        public string GetLogFilePath()
        {
            return LogPath;
        }

        public string GetArchiveLogFilePath()
        {
            return ArchivePath;
        }

        public void Disable()
        {
            LogManager.SuspendLogging();
        }

        public void Enable()
        {
            LogManager.ResumeLogging();
        }

        public void Shutdown()
        {
            LogManager.Shutdown();
        }

        public void Start()
        {
            ConfigureLogger();
        }

        /// <summary>
        /// EnableLoggingForLevel turns on just the given level on each rule, in addition to the
        /// levels already on; it turns none off.
        /// </summary>
        public void SetMinLogLevel(LogLevel level)
        {
            foreach (var rule in LogManager.Configuration.LoggingRules)
            {
                rule.EnableLoggingForLevel(level);
            }
            // Needed so loggers already created, including log, apply the changed rules.
            LogManager.ReconfigExistingLoggers();
        }

        public Logger(IPathUtility pathUtility)
        {
            this.PathUtility = pathUtility;

            ConfigureLogger();
        }

        private void ConfigureLogger()
        {

            // Both files are created empty if absent, before NLog is pointed at them.
            if (!PathUtility.FileExists(LogPath))
            {
                PathUtility.CreateFile("", DocumentPaths.Database, LogFileName);
            }

            if (!PathUtility.FileExists(ArchivePath))
            {
                PathUtility.CreateFile("", DocumentPaths.Database, ArchiveLogFileName);
            }

            config = new LoggingConfiguration();
            NLog.LogManager.Setup().SetupExtensions(ext =>
            {
                // The lambdas read the fields at render time, so SetUserId and SetUniqueInstallId
                // take effect on the next line without reconfiguring.
                ext.RegisterLayoutRenderer("UniqueInstallId", (logevent) => (UniqueInstallId));
                ext.RegisterLayoutRenderer("UserId", (logevent) => (UserId));
                ext.RegisterLayoutRenderer<ElapsedTimeLayoutRenderer>("elapsed-time");
            });

            Layout layout = @"${longdate}|${elapsed-time}|${level:uppercase=true}|${UniqueInstallId}|${UserId}|${message::withexception=true}";
            var minLevel = LogLevel.Info;

            var memoryTarget = new MemoryTarget("memoryTarget");
            memoryTarget.Layout = layout;
            memoryTarget.MaxLogsCount = 150;

            config.AddTarget("memoryTarget", memoryTarget);

            LoggingRule memoryRule = new LoggingRule("*", minLevel, memoryTarget);
            config.LoggingRules.Add(memoryRule);

            // The file stays open and is not flushed after each write, so recent lines may sit in
            // buffers until Flush, the 30-second flush timeout or Shutdown.
            var filetarget = new FileTarget
            {
                Layout = layout,
                FileName = LogPath,
                ArchiveAboveSize = 500000,
                MaxArchiveFiles = 1,
                ArchiveFileName = ArchivePath,
                KeepFileOpen = true,
                OpenFileCacheTimeout = 30,
                AutoFlush = false,
                OpenFileFlushTimeout = 30,
            };
            config.AddTarget("file", filetarget);
            LoggingRule fileRule = new LoggingRule("*", NLog.LogLevel.Info, filetarget);
            config.LoggingRules.Add(fileRule);
            LogManager.Configuration = config;
            log = LogManager.GetCurrentClassLogger();
        }

        public void Flush()
        {
            LogManager.Flush();
        }

        public List<string> GetLastLogLines()
        {
            // Looks the buffer up by the name given in ConfigureLogger; Logs holds at most 150
            // rendered lines, newest last.
            return LogManager.Configuration.FindTargetByName<MemoryTarget>("memoryTarget").Logs.ToList();
        }

        public void Error(Exception e)
        {
            log.Error(e);
        }

        /// <summary>
        /// Writes at Info level, exactly like Info.
        /// </summary>
        public void Log (string text, params object[] args)
        {
            log.Info(text, args);
        }

        public void Debug (string text, params object[] args)
        {
            log.Debug(text, args);
        }

        public void Error (string text, params object[] args)
        {
            log.Error(text, args);
        }

		public void Error (string text, Exception e, params object[] args)
		{
			log.Error (e, text, args);
		}

		public void Fatal (string text, params object[] args)
        {
            log.Fatal(text, args);
        }

        public void Info (string text, params object[] args)
        {
            log.Info(text, args);
        }

        public void Trace (string text, params object[] args)
        {
            log.Trace(text, args);
        }

        public void Warn(string text, params object[] args)
        {
            log.Warn(text, args);
        }
    }

    /// <summary>
    /// Renders the time between this renderer's creation and the event in minutes with two
    /// decimals: an event 90 seconds later gives "1.50 m".
    /// </summary>
    [LayoutRenderer("elapsed-time")]
    public class ElapsedTimeLayoutRenderer : LayoutRenderer
    {
        private readonly DateTime StartupTimeStamp = DateTime.Now;

        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            TimeSpan ts = logEvent.TimeStamp - this.StartupTimeStamp;
            builder.Append($"{ts.TotalMinutes:f2} m");
        }
	}
}
