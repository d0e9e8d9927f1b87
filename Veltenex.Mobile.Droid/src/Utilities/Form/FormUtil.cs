/*
 * Prepares the files and intent extras the form screens read, then starts those screens from the
 * given activity for one order. The template list gets every locally stored template written to a
 * JSON file. An existing form comes from the local database, or from the server if it is not
 * stored locally. A new form is built from its template detail and prefilled with order and client
 * data. Both editor paths end in OpenEditorAsync, which makes sure the template PDF is on disk and
 * then passes the form and its lookups to the editor.
 */
using Android.Content;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Droid;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;
using Veltenex.Mobile.Core.Managers.Form.Lookups;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Mobile.Core.DL;

namespace Veltenex.Mobile.Droid.Utilities.Form;

/// <summary>
/// Opens an order's forms in the form screens: the template list (a new form starts from a
/// template, prefilled from the order) and the form editor. The screens read their data from the
/// files and extras written here.
/// </summary>
public class FormUtil(BaseCoreCompatActivity activity, Guid orderId)
{
    public const string OrderIdKey = "ORDER_ID";
    public const string ClientIdKey = "CLIENT_ID";
    public const string FormKey = "FORM";

    /// <summary>
    /// Each service property below is resolved from this container on every access; nothing is
    /// cached.
    /// </summary>
    private readonly TinyIoCContainer container = TinyIoCContainer.Current;

    private IPathUtility PathUtility => container.Resolve<IPathUtility>();
    private DatabaseProxy DbProxy => container.Resolve<DatabaseProxy>();
    private FormsProxy FormsProxy => container.Resolve<FormsProxy>();
    private FormsLookupManager FormsLookupManager => container.Resolve<FormsLookupManager>();

    public async Task StartActivityFormTemplates(Guid clientId)
    {
        var templates = await DbProxy.AllWithChildrenAsync<FormManagerTemplate>();
        WriteJson(BaseFormTemplates.PDF_TEMPLATES_LIST_FILENAME, FormManagerConverter.Convert(templates.ToList()));

        var intent = new Intent(activity, typeof(FormTemplates));
        intent.PutExtra(OrderIdKey, orderId.ToString());
        intent.PutExtra(ClientIdKey, clientId.ToString());
        activity.StartActivity(intent);
    }

    public async Task GetAndOpenForm(FormManagerForm form)
    {
        // A locally saved copy of this form is used when one corresponds. Only when none does is
        // the form downloaded by its FormId.
        var formData = (await DbProxy.AllWithChildrenAsync<FormManagerFormData>()).FirstOrDefault(f => f.IsCorrespondingForm(form))
                       ?? FormManagerConverter.Convert(await FormsProxy.GetFormAsync(form.FormId));

        await OpenEditorAsync(formData, false);
    }

    /// <summary>
    /// A new form of the template for this order and client, its mapped fields prefilled.
    /// </summary>
    public async Task OpenNewFormAsync(int templateId, Guid clientId)
    {
        var detail = (await DbProxy.AllWithChildrenAsync<FormManagerTemplateDetail>()).FirstOrDefault(d => d.TemplateId == templateId)
                     ?? FormManagerConverter.Convert(await FormsProxy.GetTemplateDetailAsync(templateId));
        // Two conversions turn the template detail into fresh form data. The fields set next tie
        // the form to this order and client through its two external entity slots.
        var formData = FormManagerConverter.Convert(FormManagerConverter.Convert(detail));
        formData.TemplateId = templateId;
        formData.FormName = detail.TemplateName;
        formData.MobileGuid = Guid.NewGuid();
        formData.CreatedDate = DateTime.UtcNow;
        formData.ExternalEntityType1 = FormManagerFormData.OrderIdKey;
        formData.ExternalEntityId1 = orderId.ToString();
        formData.ExternalEntityType2 = FormManagerFormData.ClientIdKey;
        formData.ExternalEntityId2 = clientId.ToString();

        // A missing prefill response or null data gives an empty list, which leaves every field
        // unchanged.
        var prefill = (await FormsProxy.GetPrefillDataAsync(orderId, clientId, null, null))?.Data ?? [];
        foreach (var field in formData.Data?.SelectMany(page => page.PdfObjList ?? []) ?? [])
        {
            // A field takes the value of the first prefill entry whose MappedData equals its
            // mapping name. Fields with no mapping or no match keep their template value. For
            // example, a field mapped to X with an entry X = "5" becomes "5".
            field.FieldValue = prefill.FirstOrDefault(p => p.MappedData == field.MappedData?.Name)?.FieldValue ?? field.FieldValue;
        }

        await OpenEditorAsync(formData, true);
    }

    private async Task OpenEditorAsync(FormManagerFormData formData, bool isNewForm)
    {
        // Template PDFs are cached by template id, so template 42 is stored as 42.pdf and
        // downloaded only when that file is missing.
        var pdfPath = PathUtility.GetAbsolutePath(DocumentPaths.FormManagerTemplate, $"{formData.TemplateId}.pdf");
        if (!PathUtility.FileExists(pdfPath))
        {
            PathUtility.CreateFile(await FormsProxy.GetFormTemplatePdfFile(formData.TemplateId), pdfPath);
        }

        // Written before StartActivity so that the files exist when the editor opens.
        WriteJson(BaseFormEditor.PDF_FORM_DATA_FILENAME, FormManagerConverter.Convert(formData));
        WriteJson(BaseFormEditor.EMPLOYEES_LIST_FILENAME, FormManagerConverter.Convert(FormsLookupManager.GetEmployeeLookupResults()));

        var currentEmployee = await FormsLookupManager.GetCurrentLoggedFormsManagerEmployee();
        // A missing work order gives an empty contact list, so both contact extras below are still
        // set.
        var contacts = (await container.Resolve<IWorkOrderManager>().GetWorkOrderAsync(orderId))?.OrderContacts ?? [];

        var intent = new Intent(activity, typeof(FormEditor));
        intent.PutExtra(BaseFormEditor.PDF_PATH, pdfPath);
        intent.PutExtra(BaseFormEditor.TECH_ROLE, JsonConvert.SerializeObject(currentEmployee?.RoleList ?? []));
        intent.PutExtra(BaseFormEditor.IS_NEW_FORM, isNewForm);
        intent.PutExtra(BaseFormEditor.ROLES, JsonConvert.SerializeObject(FormManagerConverter.Convert(FormsLookupManager.GetRoleLookupResults())));
        // Only contacts with an email address are offered as recipients, each named from first and
        // last name. The unfiltered list goes under CONTACTS, which FormEditor passes on to the
        // completion screen.
        intent.PutExtra(BaseFormEditor.CUSTOMER_CONTACTS, JsonConvert.SerializeObject(contacts
            .Where(c => !string.IsNullOrEmpty(c.Email))
            .Select(c => new ContactEmailViewModel { Email = c.Email, Name = $"{c.FstName} {c.LstName}" })));
        intent.PutExtra(FormComplete.CONTACTS, JsonConvert.SerializeObject(contacts));
        // The whole form travels as JSON in the FORM extra, and FormEditor parses it back on first
        // use.
        intent.PutExtra(FormKey, JsonConvert.SerializeObject(formData));
        activity.StartActivity(intent);
    }

    private void WriteJson(string path, object value) =>
        PathUtility.CreateFile(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), path);
}
