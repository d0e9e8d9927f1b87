/*
 * Forms operations for an order: background lookup and template downloads, the order's forms, and
 * deleting or emailing one.
 */
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;

namespace Veltenex.Mobile.Core.Managers.Form;

public interface IFormsManager
{
    void StartFormManagerDownloadAtStartup();
    Task StartRefreshingFormsLookups();
    /// <summary>
    /// True once employee and role lookups exist.
    /// </summary>
    Task<bool> AreFormsLookupsReadyForUse();
    Task<List<FormManagerForm>> GetOrderForms(Guid orderId);
    Task DeleteForm(Guid orderId, FormManagerForm form);
    Task SendEmails(int? formId, Guid? formGuid, string[] emails);
}
