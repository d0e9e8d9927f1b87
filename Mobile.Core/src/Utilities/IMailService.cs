/*
 * Composes an email to one or several recipients, with an optional subject that defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    public interface IMailService
    {
        Task SendEmailAsync(string recipient, string subject = null);
        Task SendEmailAsync(List<string> recipients, string subject = null);
    }
}
