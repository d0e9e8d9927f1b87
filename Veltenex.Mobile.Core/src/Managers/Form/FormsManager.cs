using Mobile.Core.Forms.Common;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;
using Veltenex.Mobile.Core.Managers.Form.Lookups;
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

    [Inject] public FormsProxy FormsProxy { get; set; }
    [Inject] public FormsLookupManager FormsLookupManager { get; set; }
    [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
    [Inject] public ISmSessionStorage SmSessionStorage { get; set; }
    [Inject] public IPathUtility PathUtility { get; set; }

    /// <summary>
    /// With forms access, starts the lookups and templates downloads without waiting for them.
    /// </summary>
    public void StartFormManagerDownloadAtStartup()
    {
        if (!SmSessionStorage.HasAccessToForms)
            return;

        StartRefreshingFormsLookups();
        _ = DownloadTemplatesAsync();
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
