/*
 * Supplies the platform parts of the shared form editor. The form comes as JSON in the launching
 * intent and is parsed once, then kept. Save copies the filled-in PDF fields into the form,
 * uploads pending images, stores the form locally and upserts it to the server. Completion then
 * passes the form's identifiers to the completion activity. Images shown in the form are cached
 * under the local form folder and downloaded only when missing.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.DL;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Forms.Droid;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Order.Forms;
using Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Forms;

namespace Veltenex.Mobile.Droid.Utilities.Form;

/// <summary>
/// The form editor for a form of an order: saves the form on the device and queues it (and its
/// new images) for the server, downloads the images it shows, and hands a completed form to the
/// completion screen. An image field takes a photo, a gallery picture or one of the order's images
/// (picked on the order's document screens, shown over the editor).
/// </summary>
[Activity]
public class FormEditor : BaseFormEditor
{
    [Inject] public FormsProxy FormsProxy { get; set; }
    [Inject] public DatabaseProxy DbProxy { get; set; }
    [Inject] public ICoreMediaPicker MediaPicker { get; set; }
    [Inject] public IFormsStrings FormsStrings { get; set; }

    /// <summary>
    /// Parsed from the FORM extra on first use and cached in the field below. Every later save and
    /// the completion step therefore work on the same object.
    /// </summary>
    private FormManagerFormData Form => form ??= JsonConvert.DeserializeObject<FormManagerFormData>(Intent.GetStringExtra(FormUtil.FormKey));
    private FormManagerFormData form;
    /// <summary>
    /// Set after the first upsert, so only the first save of a new form is sent as new. Later saves
    /// in this editor session are sent as updates.
    /// </summary>
    private bool posted;

    public override async Task<string> GetOrDownloadImage(string fileName, bool isLocationPicture = false)
    {
        // The file name is the cache key: a second request for the same name finds the file and
        // skips the download.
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
        // An existing mobile GUID is kept and one is generated only the first time, so repeated
        // saves refer to the same form. This value is what the method returns.
        Form.MobileGuid ??= Guid.NewGuid();
        if (Form.Id == Guid.Empty)
        {
            Form.Id = Guid.NewGuid();
        }

        // Null entries are skipped. Each image is read from the local form folder by its file name
        // and uploaded before the form itself is stored and sent.
        foreach (var image in PdfWrapperService.ImageNeedToBeUploaded.Where(i => i != null))
        {
            await FormsProxy.UploadImages(PathUtility.ReadFile(PathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, image.FileName)), image);
        }

        await DbProxy.SaveWithChildrenAsync(Form);
        await FormsProxy.UpsertForm(Form, PdfWrapperService.IsNewForm && !posted);
        posted = true;
        BusManager.Publish(new RefreshFormsMessage(this));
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
        // Saves first so the notification can carry the form's mobile GUID. A FormId of zero or
        // less is sent as null.
        var guid = await SaveOutForSignatureOrSigned();
        await FormsProxy.SendFormNotification(new FormNotificationInputModel
        {
            FormId = Form.FormId > 0 ? Form.FormId : null,
            MobileGuid = guid,
            Employees = employees,
            ToCustomer = toCustomer
        });
    }

    public override void DialogImageChoice()
    {
        // The order of these entries fixes the indexes checked below: 0 takes a photo, 1 picks
        // from the gallery and 2 opens the order's images.
        string[] sources = [FormsStrings.TakePhoto, FormsStrings.PickFromGallery, FormsStrings.LocationImages];
        new BottomSheetDialog(this).ShowListAndItems(sources, async (sender, e) =>
        {
            if (e.Which == 2)
            {
                // The selected image comes back on the bus; the editor stays resumed under the picker.
                global::Mobile.Core.Bus.BusManager.UnsubscribeAll(this);
                // Subscribes before the picker appears. The picker is added over the activity
                // content and pushed on the back stack under its own name, and GoBack and
                // OnOrderImageSelected pop it by that entry.
                BusManager.Subscribe<OrderFormDocumentSelectedMessage>(this, OnOrderImageSelected);
                var picker = new OrderFormDocumentPickerFragment();
                picker.AddNavigationParam(Form.OrderId);
                SupportFragmentManager.BeginTransaction().Add(Android.Resource.Id.Content, picker)
                    .AddToBackStack(nameof(OrderFormDocumentPickerFragment)).Commit();
                return;
            }

            // Either source may give null, and then nothing is added. Otherwise the bytes are
            // copied to the temp folder under the file's name, and that path goes to the PDF
            // wrapper.
            var file = e.Which == 0 ? await CapturePhotoAsync() : await MediaPicker.PickFromGalleryAsync();
            if (file != null)
            {
                PdfWrapperService.AddImage(PathUtility.CreateFile(await file.GetFileAsArrayAsync(), DocumentPaths.Temp, file.FileName));
            }
        });
    }

    /// <summary>
    /// Back closes the order's image screens first.
    /// </summary>
    public override void GoBack()
    {
        // PopBackStackImmediate returns false when no picker is stacked, and only then does back
        // leave the editor.
        if (!SupportFragmentManager.PopBackStackImmediate())
        {
            base.GoBack();
        }
    }

    private async Task<CoreFileResult> CapturePhotoAsync()
    {
        try
        {
            // Any exception is logged and shown as a toast, with the no-camera text for
            // FeatureNotSupportedException. The caller gets null, the same as when no photo is
            // taken.
            return await MediaPicker.CapturePhotoAsync();
        }
        catch (Exception e)
        {
            Logger.Error(e);
            Toast.MakeText(this, e is FeatureNotSupportedException ? FormsStrings.CameraNotAvailable : FormsStrings.CantTakePhoto, ToastLength.Long).Show();
            return null;
        }
    }

    private void OnOrderImageSelected(OrderFormDocumentSelectedMessage message)
    {
        // Pops inclusively by the name used when the picker was added, which removes the picker
        // and anything above it. Only then is the chosen image added.
        SupportFragmentManager.PopBackStack(nameof(OrderFormDocumentPickerFragment), AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
        PdfWrapperService.AddImage(message.FileLocalPath);
    }
}
