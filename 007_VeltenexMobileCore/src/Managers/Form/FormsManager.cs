using Mobile.Core.Forms.Common;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;
using Veltenex.Mobile.Core.Managers.Form.Lookups;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.ViewModels.Order.Forms;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Form;

/// <summary>
/// The order's forms come from the stored order plus forms saved on the device and not yet on it.
/// Lookups and templates are downloaded in the background; writes are queued through FormsProxy.
/// </summary>
public class FormsManager : SMBaseManager, IFormsManager
{
    private Task LookupsDownload = Task.CompletedTask;
    private Task TemplatesDownload = Task.CompletedTask;

    [Inject] public FormsProxy FormsProxy { get; set; }
    [Inject] public FormsLookupManager FormsLookupManager { get; set; }
    [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
    [Inject] public ISmSessionStorage SmSessionStorage { get; set; }
    [Inject] public IPathUtility PathUtility { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }
    [Inject] public IUserManager UserManager { get; set; }

    /// <summary>
    /// With forms access, starts the lookups and templates downloads without waiting for them.
    /// </summary>
    public void StartFormManagerDownloadAtStartup()
    {
        if (!SmSessionStorage.HasAccessToForms)
            return;

        StartRefreshingFormsLookups();
        TemplatesDownload = DownloadTemplatesAsync();
    }

    public Task StartRefreshingFormsLookups() => LookupsDownload = FormsLookupManager.TryDownloadAllLookupsAsync();

    /// <summary>
    /// Waits for a running lookups download; without employee and role lookups it downloads once more.
    /// </summary>
    public async Task<bool> AreFormsLookupsReadyForUse()
    {
        await LookupsDownload;
        if (!HasLookups())
            await StartRefreshingFormsLookups();

        return HasLookups();
    }

    public async Task<List<FormManagerForm>> GetOrderForms(Guid orderId)
    {
        var forms = (await WorkOrderManager.GetWorkOrderAsync(orderId))?.Forms ?? [];
        var localForms = (await DbProxy.AllWithChildrenAsync<FormManagerFormData>())
            .Where(f => f.OrderId == orderId && !forms.Any(f.IsCorrespondingForm))
            .Select(f => new FormManagerForm
            {
                MobileGuid = f.MobileGuid,
                FormId = f.FormId,
                FormName = f.FormName,
                Status = FormUtilities.ConvertStatus(f.Status),
                CreatedBy = f.CreatedBy,
                ModifiedBy = f.ModifiedBy,
                CreatedDate = f.CreatedDate,
                ModifiedDate = f.ModifiedDate
            });

        return forms.Concat(localForms).ToList();
    }

    /// <summary>
    /// Removes the form from the order and the device, then queues the delete.
    /// </summary>
    public async Task DeleteForm(Guid orderId, FormManagerForm form)
    {
        var key = new FormManagerFormData { FormId = form.FormId, MobileGuid = form.MobileGuid };
        var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
        if (order?.Forms?.RemoveAll(key.IsCorrespondingForm) > 0)
            await DbProxy.SaveWithChildrenAsync(order);

        var localForms = (await DbProxy.AllWithChildrenAsync<FormManagerFormData>()).Where(f => f.IsCorrespondingForm(form)).ToList();
        await DbProxy.DeleteAsync<FormManagerFormData>(localForms);

        await FormsProxy.DeleteForm(form.MobileGuid, form.FormId);
    }

    public Task SendEmails(int? formId, Guid? formGuid, string[] emails)
        => FormsProxy.SendEmail(new EmailFormManagerForm { FormId = formId, MobileGuid = formGuid, Emails = [.. emails] });

    /// <summary>
    /// The stored templates (after a running download; downloaded first when none are stored), as the templates screen
    /// lists them.
    /// </summary>
    public async Task<List<CommonFormManagerTemplate>> GetTemplatesAsync()
    {
        await TemplatesDownload;
        var templates = (await DbProxy.AllWithChildrenAsync<FormManagerTemplate>()).ToList();
        if (templates.Count == 0)
        {
            await (TemplatesDownload = DownloadTemplatesAsync());
            templates = (await DbProxy.AllWithChildrenAsync<FormManagerTemplate>()).ToList();
        }

        return FormManagerConverter.Convert(templates);
    }

    /// <summary>
    /// Flips the template's bookmark on the device, queues the change and gives the templates again.
    /// </summary>
    public async Task<List<CommonFormManagerTemplate>> BookmarkTemplateAsync(CommonFormManagerTemplate template)
    {
        var stored = (await DbProxy.AllWithChildrenAsync<FormManagerTemplate>()).First(t => t.TemplateId.ToString() == template.TemplateId);
        stored.IsBookmarked = !stored.IsBookmarked;
        await DbProxy.SaveWithChildrenAsync(stored);
        await FormsProxy.UpsertBookmarkedTemplates(stored.TemplateId, stored.IsBookmarked, UserManager.GetCurrentSession().Username);
        return await GetTemplatesAsync();
    }

    /// <summary>
    /// A new, unsaved form of the order from the template, its mapped fields filled with the server's prefill data.
    /// </summary>
    public async Task<FormWrapper> CreateFormAsync(Guid orderId, int templateId)
    {
        var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
        var template = await GetTemplateAsync(templateId);
        var detail = template.FormManagerTemplateDetail;
        var departmentId = (await LookUpManager.GetDepartmentsAsync()).FirstOrDefault(d => d.Code == order.DeptId)?.Id;
        var org = new WorkOrderOrgData(order.Client?.FirstOrDefault()?.Id, departmentId, null);
        var form = FormManagerConverter.Convert(FormManagerConverter.Convert(detail));
        (form.TemplateId, form.FormName, form.IsMandatory, form.Status) = (templateId, detail.TemplateName, detail.IsMandatory, FormStatus.Draft);
        (form.WorkOrderNumber, form.ServiceLocationName, form.UserId) = (order.OrderNo, order.Address?.GetFullAddress(), UserManager.GetCurrentSession().Username);
        (form.ExternalEntityType1, form.ExternalEntityId1) = (FormManagerFormData.BranchIdKey, org.BranchId?.ToString());
        (form.ExternalEntityType2, form.ExternalEntityId2) = (FormManagerFormData.DepartmentIdKey, org.DepartmentId?.ToString());
        (form.ExternalEntityType3, form.ExternalEntityId3) = (FormManagerFormData.ClientIdKey, org.ClientId?.ToString());
        (form.ExternalEntityType4, form.ExternalEntityId4) = (FormManagerFormData.OrderIdKey, orderId.ToString());

        var prefill = (await FormsProxy.GetPrefillDataAsync(orderId, org.ClientId, org.DepartmentId, org.BranchId))?.Data ?? [];
        foreach (var field in form.Data.SelectMany(p => p.PdfObjList).Where(f => f.MappedData?.Name != null))
            field.FieldValue = prefill.FirstOrDefault(p => p.MappedData == field.MappedData.Name)?.FieldValue ?? field.FieldValue;

        return new FormWrapper { PdfFilePath = template.PdfFilePath, FormManagerFormData = form, FormManagerTemplate = await GetStoredTemplateAsync(templateId) };
    }

    /// <summary>
    /// A form of the order: one the server knows is read from it, one only on the device from the device.
    /// </summary>
    public async Task<FormWrapper> GetFormAsync(FormManagerForm form)
    {
        var data = form.FormId != 0
            ? FormManagerConverter.Convert(await FormsProxy.GetFormAsync(form.FormId))
            : (await DbProxy.AllWithChildrenAsync<FormManagerFormData>()).First(f => f.IsCorrespondingForm(form));
        var template = await GetTemplateAsync(data.TemplateId);
        return new FormWrapper { PdfFilePath = template.PdfFilePath, FormManagerFormData = data, FormManagerTemplate = await GetStoredTemplateAsync(data.TemplateId) };
    }

    /// <summary>
    /// Keeps the edited values and status on the device, queues the new images and then the form (a new one gets its
    /// MobileGuid here) and refreshes the order's form list; gives the form's MobileGuid.
    /// </summary>
    public async Task<Guid> SaveFormAsync(FormManagerFormData form, CommonFormManagerFormData formData, FormStatus status, IEnumerable<FormImageUpload> images)
    {
        var isNew = form.IsNew();
        if (isNew)
            form.MobileGuid = Guid.NewGuid();
        if (form.Id == Guid.Empty)
            form.Id = Guid.NewGuid();
        (form.Data, form.Status, form.ModifiedDate) = (FormManagerConverter.Convert(formData).Data, status, DateTime.UtcNow);
        form.CreatedDate ??= form.ModifiedDate;
        await DbProxy.SaveWithChildrenAsync(form);

        foreach (var image in images)
            await FormsProxy.UploadImages(PathUtility.ReadFile(PathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, image.FileName)), image);
        await FormsProxy.UpsertForm(form, isNew);

        BusManager.Publish(new RefreshFormsMessage(this));
        return form.MobileGuid.Value;
    }

    /// <summary>
    /// The template's detail (stored, else downloaded) and the path of its PDF file (downloaded when missing).
    /// </summary>
    private async Task<FormTemplateWrapper> GetTemplateAsync(int templateId)
    {
        var detail = (await DbProxy.AllWithChildrenAsync<FormManagerTemplateDetail>()).FirstOrDefault(d => d.TemplateId == templateId)
                     ?? FormManagerConverter.Convert(await FormsProxy.GetTemplateDetailAsync(templateId));
        var path = PathUtility.GetAbsolutePath(DocumentPaths.FormManagerTemplate, $"{templateId}.pdf");
        if (!PathUtility.FileExists(path))
            PathUtility.CreateFile(await FormsProxy.GetFormTemplatePdfFile(templateId), path);

        return new FormTemplateWrapper { PdfFilePath = path, FormManagerTemplateDetail = detail };
    }

    private async Task<FormManagerTemplate> GetStoredTemplateAsync(int templateId)
        => (await DbProxy.AllWithChildrenAsync<FormManagerTemplate>()).FirstOrDefault(t => t.TemplateId == templateId);

    private bool HasLookups() => FormsLookupManager.GetEmployeeLookupResults().Any() && FormsLookupManager.GetRoleLookupResults().Any();

    /// <summary>
    /// Replaces the stored templates; offline templates also get their detail and PDF file.
    /// </summary>
    private async Task DownloadTemplatesAsync()
    {
        try
        {
            var templates = (await FormsProxy.GetTemplatesAsync() ?? []).Select(FormManagerConverter.Convert).ToList();
            templates.ForEach(t => t.Id = Guid.NewGuid());
            await DbProxy.DeleteAllAsync<FormManagerTemplate>();
            await DbProxy.SaveWithChildrenAsync<FormManagerTemplate>(templates);

            await DbProxy.DeleteAllAsync<FormManagerTemplateDetail>();
            foreach (var template in templates.Where(t => t.IsAvailableOffline))
            {
                var detail = FormManagerConverter.Convert(await FormsProxy.GetTemplateDetailAsync(template.TemplateId));
                detail.Id = Guid.NewGuid();
                await DbProxy.SaveWithChildrenAsync(detail);
                PathUtility.CreateFile(await FormsProxy.GetFormTemplatePdfFile(template.TemplateId), DocumentPaths.FormManagerTemplate, $"{template.TemplateId}.pdf");
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"FormsManager: templates download failed {ex}");
        }
    }
}
