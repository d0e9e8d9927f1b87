/*
 * Logs crashes and shutdown for the app. The constructor fills the injected Logger from the
 * TinyIoC container. Init then hooks four global events: unhandled AppDomain exceptions, Android's
 * managed exception raiser, process exit and unobserved task exceptions. Each handler flushes
 * right after it logs, so the entry is written before the process can go down.
 */
using Android.Runtime;
using System;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Services
{
    public class AppEventLogger : IAppEventLogger
    {
        [Inject]
        public ILogger Logger { get; set; }

        public AppEventLogger()
        {
            // BuildUp sets the [Inject] Logger property here, and every handler added by Init
            // reads it without a null check.
            TinyIoCContainer.Current.BuildUp(this);
        }

        /// <summary>
        /// Each call adds another set of handlers, so calling Init twice logs every event twice.
        /// </summary>
        public void Init()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                // ExceptionObject is typed as object, so the as cast passes null when what was
                // thrown is not an Exception.
                Logger.Error("Unhandled Exception", args.ExceptionObject as Exception);
                Logger.Flush();
            };

            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                Logger.Error("Unhandled managed Exception", args.Exception);
                Logger.Flush();
            };

            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                Logger.Info("Process Exit");
                Logger.Flush();
            };

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                Logger.Error("Unobserved Task Exception", args.Exception);
                Logger.Flush();
            };
        }
    }
}
