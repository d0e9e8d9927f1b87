using Android.App;
using Android.Content;
using Mobile.Core.DL;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Droid;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.ServerAccess.Proxies;

namespace Veltenex.Mobile.Droid.Utilities.Form;

/// <summary>
/// The form editor for a form of an order: saves the form on the device and queues it (and its
/// new images) for the server, downloads the images it shows, and hands a completed form to the
/// completion screen.
/// </summary>
[Activity]
public class FormEditor : BaseFormEditor
{
    [Inject] public FormsProxy FormsProxy { get; set; }
    [Inject] public DatabaseProxy DbProxy { get; set; }
    [Inject] public ICoreMediaPicker MediaPicker { get; set; }

    private FormManagerFormData Form => form ??= JsonConvert.DeserializeObject<FormManagerFormData>(Intent.GetStringExtra(FormUtil.FormKey));
    private FormManagerFormData form;
    private bool posted;

    public override async Task<string> GetOrDownloadImage(string fileName, bool isLocationPicture = false)
    {
        var path = PathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, fileName);
        if (!PathUtility.FileExists(path))
        {
            PathUtility.CreateFile(await FormsProxy.DownloadImage(fileName), path);
        }

        return path;
    }

    public override async Task<Guid> Save(FormStatus formStatus)
    {
        var filledIn = FormManagerConverter.Convert(PdfWrapperService.FormDetail);
        Form.Data = filledIn.Data;
        Form.Status = formStatus;
        Form.ModifiedDate = DateTime.UtcNow;
        Form.MobileGuid ??= Guid.NewGuid();
        if (Form.Id == Guid.Empty)
        {
            Form.Id = Guid.NewGuid();
        }

        foreach (var image in PdfWrapperService.ImageNeedToBeUploaded.Where(i => i != null))
        {
            await FormsProxy.UploadImages(PathUtility.ReadFile(PathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, image.FileName)), image);
        }

        await DbProxy.SaveWithChildrenAsync(Form);
        await FormsProxy.UpsertForm(Form, PdfWrapperService.IsNewForm && !posted);
        posted = true;
        return Form.MobileGuid.Value;
    }

    public override void FormStatusCompleteActivity(Guid guid, string pdfFlattened)
    {
        var intent = new Intent(this, typeof(FormComplete));
        intent.PutExtra(BaseFormComplete.GUID, guid.ToString());
        intent.PutExtra(BaseFormComplete.PDFPATH, pdfFlattened);
        intent.PutExtra(BaseFormComplete.FORMNAME, Form.FormName);
        intent.PutExtra(BaseFormComplete.TEMPLATENAME, Form.FormName);
        intent.PutExtra(FormComplete.FORM_ID, Form.FormId.ToString());
        intent.PutExtra(FormComplete.CONTACTS, Intent.GetStringExtra(FormComplete.CONTACTS));
        StartActivity(intent);
        Finish();
    }

    public override Type GetFormNextActivity() => typeof(BaseFormNext);

    public override async Task SaveAndSendNotifications(List<CommonFormEmployee> employees, bool toCustomer = false)
    {
        var guid = await SaveOutForSignatureOrSigned();
        await FormsProxy.SendFormNotification(new FormNotificationInputModel
        {
            FormId = Form.FormId > 0 ? Form.FormId : null,
            MobileGuid = guid,
            Employees = employees,
            ToCustomer = toCustomer
        });
    }

    public override async void DialogImageChoice()
    {
        var photo = await MediaPicker.CapturePhotoAsync();
        if (photo != null)
        {
            var path = PathUtility.CreateFile(await photo.GetFileAsArrayAsync(), DocumentPaths.Temp, photo.FileName);
            PdfWrapperService.AddImage(path);
        }
    }
}
