/*
 * Opens the device's email composer with the given recipients and optional subject. Failures are
 * not thrown but shown as a short light toast. The constructor fills Toast from the TinyIoC
 * container, so IToast must be registered first.
 */
using Microsoft.Maui.ApplicationModel.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TinyIoC;

namespace Mobile.Core.Utilities
{
    public class MailService : IMailService
    {
        [Inject]
        public IToast Toast { get; set; }

        public MailService()
        {
            TinyIoCContainer.Current.BuildUp(this);
        }

        public Task SendEmailAsync(string recipient, string subject = null)
        {
            // Wraps the single recipient in a list for the overload below.
            return SendEmailAsync(new List<string> { recipient }, subject);
        }

        public async Task SendEmailAsync(List<string> recipients, string subject = null)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    To = recipients
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Devices without email support get this specific message; any other exception
                // gets the generic one below.
                OnError("This feature is not supported in this device");
            }
            catch (Exception)
            {
                OnError("Can't open email app");
            }
        }

        void OnError(string errorMessage)
        {
            Toast.ShowToast(errorMessage,
                            CoreToastLength.Short,
                            CoreToastTheme.Light);
        }
    }
}
