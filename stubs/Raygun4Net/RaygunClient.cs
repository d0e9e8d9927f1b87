// Stand-in for the Raygun crash-report client: builds each report and keeps it in memory (Sent) instead of sending it.
using System.Collections;

namespace Mindscape.Raygun4Net
{
    public class RaygunMessageDetails
    {
        public Exception Error { get; set; }
        public IList<string> Tags { get; set; }
        public IDictionary UserCustomData { get; set; }
        public string Version { get; set; }
        public string User { get; set; }
    }

    public class RaygunMessage
    {
        public RaygunMessageDetails Details { get; } = new RaygunMessageDetails();
    }

    /// <summary>
    /// Unlike Raygun4Net's args, these have no Cancel flag. A SendingMessage handler can change the
    /// report but can never stop it from being kept.
    /// </summary>
    public class RaygunSendingMessageEventArgs : EventArgs
    {
        public RaygunSendingMessageEventArgs(RaygunMessage message) => Message = message;
        public RaygunMessage Message { get; }
    }

    public class RaygunClient
    {
        private bool _catchUnhandledExceptions;

        public RaygunClient(string apiKey)
        {
        }

        public string ApplicationVersion { get; set; }
        public string User { get; set; }
        public List<RaygunMessage> Sent { get; } = new List<RaygunMessage>();
        public event EventHandler<RaygunSendingMessageEventArgs> SendingMessage;

        public bool CatchUnhandledExceptions
        {
            get => _catchUnhandledExceptions;
            set
            {
                if (value && !_catchUnhandledExceptions)
                    AppDomain.CurrentDomain.UnhandledException += (_, e) => Send(e.ExceptionObject as Exception);
                _catchUnhandledExceptions = value;
            }
        }

        public void Send(Exception exception, IList<string> tags = null, IDictionary userCustomData = null)
        {
            var message = new RaygunMessage();
            message.Details.Error = exception;
            message.Details.Tags = tags;
            message.Details.UserCustomData = userCustomData;
            message.Details.Version = ApplicationVersion;
            message.Details.User = User;
            SendingMessage?.Invoke(this, new RaygunSendingMessageEventArgs(message));
            lock (Sent)
                Sent.Add(message);
        }

        public Task SendInBackground(Exception exception) => Task.Run(() => Send(exception));
    }
}
