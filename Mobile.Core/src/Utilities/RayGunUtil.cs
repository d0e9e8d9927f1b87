/*
 * Wraps a Raygun client for crash reporting. The constructor pulls injected services from the
 * TinyIoC container, Init creates the client and hooks a handler, and the send methods forward
 * exceptions to the client. Before each report goes out, the handler attaches recent log lines and
 * the current user identifier as custom data. Init must run before any send method, because those
 * methods use RaygunClient directly.
 */
using System;
using System.Collections.Generic;
using Mindscape.Raygun4Net;
using TinyIoC;

namespace Mobile.Core.Utilities
{
    public class RayGunUtil : IRayGun
    {
        [Inject]
        public ILogger Logger { get; set; }

        [Inject]
        public ISupportInformation SupportInformation { get; set; }

        public RaygunClient RaygunClient;

        private Func<string> LastUser { get; set; }

        public RayGunUtil()
        {
            // BuildUp fills the [Inject] properties, so Logger and SupportInformation come from
            // whatever the container holds when this instance is created.
            TinyIoCContainer.Current.BuildUp(this);
        }

        /// <summary>
        /// userDelegate is stored rather than called, so the identifier is read fresh at each send.
        /// SupportInformation must already be set, because its version name is read here.
        /// </summary>
        public void Init(string key, Func<string> userDelegate)
        {
            LastUser = userDelegate;
            RaygunClient = new RaygunClient(key)
            {
                CatchUnhandledExceptions = true
            };

            RaygunClient.ApplicationVersion = SupportInformation.FullVersionName;

            RaygunClient.SendingMessage += RaygunCustomMessage;
        }

        /// <summary>
        /// Runs for every outgoing message. If no custom data exists, a new dictionary gets both
        /// entries. Otherwise only missing keys are added, so any "Log" or "EmployeeID" value a
        /// caller supplied is kept.
        /// </summary>
        private void RaygunCustomMessage(object sender, RaygunSendingMessageEventArgs e)
        {
            if (e.Message.Details.UserCustomData == null)
            {
                e.Message.Details.UserCustomData = new Dictionary<string, string>();
                if (Logger != null)
                {
                    e.Message.Details.UserCustomData.Add("Log", string.Join("\r\n", Logger.GetLastLogLines()));
                }

                if (LastUser != null)
                {
                    e.Message.Details.UserCustomData.Add("EmployeeID", LastUser?.Invoke());
                }
            }
            else
            {
                if (Logger != null && !e.Message.Details.UserCustomData.Contains("Log"))
                {
                    e.Message.Details.UserCustomData.Add("Log", string.Join("\r\n", Logger.GetLastLogLines()));
                }

                if (LastUser != null && !e.Message.Details.UserCustomData.Contains("EmployeeID"))
                {
                    e.Message.Details.UserCustomData.Add("EmployeeID", LastUser?.Invoke());
                }
            }
        }

        public void SetRayGunUser(string userEmail)
        {
            if (RaygunClient != null)
            {
                RaygunClient.User = userEmail;
            }
        }

        /// <summary>
        /// The description travels in the custom data under the key "Message".
        /// </summary>
        public void RayGunSendException(Exception e, string exceptionName, string exceptionDesc)
        {
            var dictionary = new Dictionary<string, string>
            {
                {"Message", exceptionDesc}
            };

            RayGunSendException(e, exceptionName, dictionary);
        }

        public void RayGunSendException(Exception e, string exceptionName)
        {
            LogRayGunException(e, new List<string>{ exceptionName }, null);
        }

        public void RayGunSendException(Exception e, string exceptionName, Dictionary<string, string> d)
        {
            LogRayGunException(e, new List<string> {exceptionName}, d);
        }

        /// <summary>
        /// The list goes to Raygun as tags and d as custom data. A null d leaves the handler to
        /// create the dictionary.
        /// </summary>
        public void LogRayGunException(Exception e, List<string> exceptionName = null, Dictionary<string, string> d = null)
        {
            RaygunClient.Send(e, exceptionName, d);
        }

        /// <summary>
        /// Throws and then catches so the reported exception carries a stack trace from this point.
        /// The name becomes both the exception message and its tag.
        /// </summary>
        public void LogRayGunException(string exceptionName, string exceptionDesc)
        {
            try
            {
                throw new Exception(exceptionName);
            } 
            catch (Exception e)
            {
                var dictionary = new Dictionary<string, string>
                {
                    {"Message", exceptionDesc}
                };
                LogRayGunException(e, new List<string>{exceptionName}, dictionary);
            }
        }

        public void LogRayGunSendInBackground(Exception e)
        {
            RaygunClient.SendInBackground(e);
        }
    }
}
