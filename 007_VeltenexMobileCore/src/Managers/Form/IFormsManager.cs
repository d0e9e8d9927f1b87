using Mobile.Core.Forms.Common;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;

namespace Veltenex.Mobile.Core.Managers.Form;

public interface IFormsManager
{
    void StartFormManagerDownloadAtStartup();
    Task StartRefreshingFormsLookups();
    Task<bool> AreFormsLookupsReadyForUse();
    Task<List<FormManagerForm>> GetOrderForms(Guid orderId);
    Task DeleteForm(Guid orderId, FormManagerForm form);
    Task SendEmails(int? formId, Guid? formGuid, string[] emails);
    Task<List<CommonFormManagerTemplate>> GetTemplatesAsync();
    Task<List<CommonFormManagerTemplate>> BookmarkTemplateAsync(CommonFormManagerTemplate template);
    Task<FormWrapper> CreateFormAsync(Guid orderId, int templateId);
    Task<FormWrapper> GetFormAsync(FormManagerForm form);
    Task<Guid> SaveFormAsync(FormManagerFormData form, CommonFormManagerFormData formData, FormStatus status, IEnumerable<FormImageUpload> images);
}
