using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using SkiaSharp;
using Mobile.Core.Forms.Droid;
using Newtonsoft.Json;
using PSPDFKit.Annotations;
using PSPDFKit.Document;
using PSPDFKit.Forms;
using PSPDFKit.UI;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Forms;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// Jobs 36-41: the forms of an order, a new form from a template, reopening and saving a form, bookmarks, deleting a form
// and e-mailing a completed one.
[Collection("App")]
public class FormTests
{
    [Fact]
    public async Task FormsOfAnOrderShowWithTheirStatus()
    {
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync("o4")));

        var row = Assert.Single(screen.ItemsCollection);
        Assert.Equal(("Service checklist", AppStrings.FormStatusOutForSignature), (row.Title, row.StatusInfo.Title));
        Assert.True(row.IsViewable);
        Assert.False(row.IsDeletable);
        Assert.True(screen.IsReadOnlyAccessMode);
        Assert.Null(await NavigatedAsync(screen, () => screen.ItemSelectedCommand.ExecuteAsync(row)));
    }

    /// <summary>
    /// The form editor: the form's values and PDF handed over as FormUtil hands them. The PDF SDK refuses its licence, so
    /// the editor closes; past that check the SDK's calls into the app's listeners (the returned stand-in for the SDK)
    /// load a stand-in document with the service checklist's fields.
    /// </summary>
    private static (OrderFormEditor Editor, PdfWrapperListeners Sdk, PdfDocument Document) OpenEditor(FormWrapper wrapper, bool isNew)
    {
        TinyIoC.TinyIoCContainer.Current.Register<global::Mobile.Core.Utilities.IHapticService, HapticService>().AsSingleton(); // as MainApplication
        WidgetAnnotation Widget(int i) => new(0, new RectF(200, 700 - 40 * i, 450, 720 - 40 * i));
        OrderFormEditor.Form = wrapper.FormManagerFormData;
        var document = new PdfDocument(wrapper.PdfFilePath, 1,
        [
            new FormField("CustomerName", [new TextFormElement(Widget(0))]), new FormField("OrderNumber", [new TextFormElement(Widget(1))]),
            new FormField("FiltersChanged", [new CheckBoxFormElement(Widget(2))]),
            new FormField("Condition", [new ComboBoxFormElement(Widget(3), [new FormOption("Good", "Good"), new FormOption("Fair", "Fair"), new FormOption("Poor", "Poor")])]),
            new FormField("TechSignature", [new SignatureFormElement(Widget(4))]),
        ]);
        File.WriteAllText(BaseFormEditor.PDF_FORM_DATA_FILENAME, JsonConvert.SerializeObject(FormManagerConverter.Convert(wrapper.FormManagerFormData)));
        var intent = new Intent(Application.Context, typeof(OrderFormEditor));
        intent.PutExtra(BaseFormEditor.PDF_PATH, wrapper.PdfFilePath);
        intent.PutExtra(BaseFormEditor.TECH_ROLE, "[\"Technician\"]");
        intent.PutExtra(BaseFormEditor.IS_NEW_FORM, isNew);
        Application.Context.StartActivity(intent);
        RunMainQueue();
        var editor = OrderFormEditor.Opened;
        Assert.Equal([editor.IsFinishing, true], [true, Shown.Toasts.Contains(Resolve<IFormsStrings>().PdfLicenseIsNotValid)]);
        var sdk = new PdfWrapperListeners(editor.PdfWrapperService);
        sdk.OnDocumentLoaded(document);
        return (editor, sdk, document);
    }

    [Fact]
    public async Task NewFormFromATemplateIsPrefilledFilledInAndSaved()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        var opened = await NavigatedAsync(screen, () => screen.CreateNewFormCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.OrderFormsTemplates, opened.NavigationRoute);
        var forms = Resolve<IFormsManager>();
        var template = (await forms.GetTemplatesAsync()).Single(t => t.TemplateFormName == "Service checklist");

        var (editor, sdk, document) = OpenEditor(await forms.CreateFormAsync(((OrderFormsOpenTemplatesNavigationParameter)opened.Param).OrderId, int.Parse(template.TemplateId)), true);
        FillingOutFormArgs progress = null;
        editor.PdfWrapperService.OnFormFillingOut += args => progress = args;

        Assert.Equal("Harbor View Apartments", ((TextFormElement)document.FormElements[0]).Text);
        editor.FindViewById<Button>(Resource.Id.StartEditMode).PerformClick();
        ((CheckBoxFormElement)document.FormElements[2]).Select();
        sdk.OnFormElementUpdated(document.FormElements[2]);
        ((ComboBoxFormElement)document.FormElements[3]).SelectedIndexes = [new Java.Lang.Integer(0)];
        sdk.OnFormElementUpdated(document.FormElements[3]);
        Assert.Equal((2, 3), (progress.RequiredFieldsAssignedToMeCompletedCount, progress.RequiredFieldsAssignedToMeCount));
        editor.GoBack();
        var dialog = Shown.Dialogs.Last();
        Assert.True(dialog.Window.DecorView.FindViewById<ListView>(Resource.Id.lv_items).PerformItemClick(null, 1, 1));

        await Until(() => screen.ItemsCollection.Count(f => f.Title == "Service checklist") > 0);
        var saved = (await ServerOrderAsync(order)).OrderForms.Single();
        var values = (await Resolve<FormsProxy>().GetFormAsync(saved.FormId)).Data.Single().PdfObjList.ToDictionary(f => f.FieldId, f => f.FieldValue);
        Assert.Equal(("Draft", "true", "Good", "10231"), (saved.Status, values["FiltersChanged"], values["Condition"], values["OrderNumber"]));
    }

    [Fact]
    public async Task DraftReopenedIsSignedCompletedAndSavedWithItsSignatureImage()
    {
        var order = await OrderOnDeviceAsync("o8");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        var opened = await NavigatedAsync(screen, () => screen.ItemSelectedCommand.ExecuteAsync(screen.ItemsCollection.Single(f => f.Entity.FormId == 502)));
        Assert.Equal(NavigationRoutes.OrderFormsOpenForm, opened.NavigationRoute);

        var (editor, sdk, document) = OpenEditor(await Resolve<IFormsManager>().GetFormAsync(((OrderOpenFormNavigationParameter)opened.Param).Form), false);
        var start = editor.FindViewById<Button>(Resource.Id.StartEditMode);
        Assert.Equal(Resolve<IFormsStrings>().EditDraft, start.Text);
        start.PerformClick();
        ((ComboBoxFormElement)document.FormElements[3]).SelectedIndexes = [new Java.Lang.Integer(1)];
        sdk.OnFormElementUpdated(document.FormElements[3]);
        // The signature pad hands back its image; the editor puts it in the selected signature field.
        var signature = System.IO.Path.Combine(Resolve<IPathUtility>().GetPath(DocumentPaths.Sign), "pad.png");
        using (var image = new SKBitmap(60, 20)) { image.Erase(SKColors.Black); File.WriteAllBytes(signature, image.Encode(SKEncodedImageFormat.Png, 100).ToArray()); }
        editor.PdfWrapperService.CurrentSelectedPDFObject = editor.FormData.GetAllPdfObject().Single(f => f.FieldType == "Signature");
        editor.PdfWrapperService.AddSignature(signature);
        editor.FindViewById<Button>(Resource.Id.ButtonComplete).PerformClick();
        ((AndroidX.AppCompat.App.AlertDialog)Shown.Dialogs.Last()).GetButton(-1).PerformClick();

        await Until(() => OrderFormEditor.Completed.Form == OrderFormEditor.Form.MobileGuid);
        Assert.True(File.Exists(OrderFormEditor.Completed.Pdf));
        var saved = (await ServerOrderAsync(order)).OrderForms.Single(f => f.FormId == 502);
        var values = (await Resolve<FormsProxy>().GetFormAsync(502)).Data.Single().PdfObjList.ToDictionary(f => f.FieldId, f => f.FieldValue);
        Assert.Equal(("Complete", "Fair"), (saved.Status, values["Condition"]));
        Assert.Equal(File.ReadAllBytes(signature).Length, (await Resolve<FormsProxy>().DownloadImage(values["TechSignature"])).Length);
    }

    [Fact]
    public async Task BookmarkedTemplateShowsUnderBookmarksAndTheServerKeepsItUntilUnbookmarked()
    {
        await OrderOnDeviceAsync("o1");
        var templates = (await Resolve<IFormsManager>().GetTemplatesAsync()).Where(t => !t.IsBookmarked).ToList();
        Resolve<IPathUtility>().CreateFile(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(templates)), BaseFormTemplates.PDF_TEMPLATES_LIST_FILENAME);
        Application.Context.StartActivity(new Intent(Application.Context, typeof(OrderFormTemplates)));
        RunMainQueue();
        var screen = (OrderFormTemplates)ActivityThread.Current;
        var bookmarks = screen.FindViewById(Resource.Id.FavoriteSection);
        Assert.Equal(ViewStates.Gone, bookmarks.Visibility);

        foreach (var bookmarked in new[] { true, false })
        {
            screen.OnBookmarkIconClick(screen.AllFormManagerTemplate.Single(t => t.TemplateFormName == "Service checklist"));
            await Until(() => bookmarks.Visibility == (bookmarked ? ViewStates.Visible : ViewStates.Gone));
            await FlushedAsync();
            Assert.Equal(bookmarked, (await Resolve<FormsProxy>().GetTemplatesAsync()).Single(t => t.TemplateId == 1).IsBookmarked);
        }
        screen.Finish();
        RunMainQueue();
    }

    [Fact]
    public async Task DraftFormDeletedAfterConfirmingLeavesTheListAndTheServer()
    {
        var order = await OrderOnDeviceAsync("o8");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        Fake.ClearCalls();
        await screen.LongPressCommand.ExecuteAsync(screen.ItemsCollection.Single(f => f.Entity.FormId == 504));
        Assert.Empty(Fake.Called("ShowActionSheetAsync"));
        Fake.Answers.Enqueue(Veltenex.Mobile.Core.Services.ActionSheet.Enums.OrderFormsActionType.DeleteForm);

        await screen.LongPressCommand.ExecuteAsync(screen.ItemsCollection.Single(f => f.Entity.FormId == 503));
        await ((Func<Task>)Fake.Called("WithDestructiveAction").Single()[2])();

        Assert.DoesNotContain(screen.ItemsCollection, f => f.Entity.FormId == 503);
        Assert.Contains(Fake.Called("ShowToast"), args => (string)args[0] == AppStrings.FormDeleted);
        Assert.DoesNotContain((await ServerOrderAsync(order)).OrderForms, f => f.FormId == 503);
    }

    [Fact]
    public async Task CompletedFormIsEmailedToAnAddedAddress()
    {
        await OrderOnDeviceAsync("o8");
        var pdf = System.IO.Path.Combine(Resolve<IPathUtility>().GetPath(DocumentPaths.FormFlattenPDFFolder), "504.pdf");
        File.WriteAllBytes(pdf, await Resolve<FormsProxy>().GetCompletedForm("504"));
        var intent = new Intent(Application.Context, typeof(Veltenex.Mobile.Droid.Utilities.Form.FormComplete));
        intent.PutExtra(BaseFormComplete.GUID, Seeded("f4").ToString());
        intent.PutExtra(BaseFormComplete.PDFPATH, pdf);
        intent.PutExtra(BaseFormComplete.FORMNAME, "Service checklist");
        intent.PutExtra(BaseFormComplete.TEMPLATENAME, "Service checklist");
        intent.PutExtra(Veltenex.Mobile.Droid.Utilities.Form.FormComplete.FORM_ID, "504");
        Application.Context.StartActivity(intent);
        RunMainQueue();
        var screen = (BaseFormComplete)ActivityThread.Current;
        var send = screen.FindViewById(Resource.Id.SendButtonBottomViewRight);
        Assert.False(send.Enabled);

        screen.FindViewById(Resource.Id.AddEmail).PerformClick();
        var prompt = (AndroidX.AppCompat.App.AlertDialog)Shown.Dialogs.Last();
        var address = Views(prompt.Window.DecorView).OfType<EditText>().Single();
        address.Text = "not an address";
        Assert.False(prompt.GetButton(-1).Enabled);
        address.Text = "ap@harborview.example";
        prompt.GetButton(-1).PerformClick();
        Assert.True(send.Enabled);
        send.PerformClick();

        // The completion message comes on the main queue once the e-mail is queued.
        await Until(() => { RunMainQueue(); return Shown.Dialogs.Last() is Android.App.AlertDialog { IsShowing: true }; });
        await FlushedAsync();
        var mail = PaymentTests.LastMail();
        Assert.Equal(("[\"ap@harborview.example\"]", "Service checklist"), (mail["To"].ToJsonString(), (string)mail["Subject"]));
        screen.Finish();
        RunMainQueue();
    }

    /// <summary>
    /// Runs the Android stand-in's main queue (activities start and close there); the test thread then goes on as a test.
    /// </summary>
    private static void RunMainQueue()
    {
        var context = SynchronizationContext.Current;
        MainQueue.RunUntilIdle();
        SynchronizationContext.SetSynchronizationContext(context);
    }

    private static IEnumerable<View> Views(View view)
        => view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Views(group.GetChildAt(i))).Prepend(view) : [view];
}

/// <summary>
/// Test double for the app's form templates activity (the 008 subclass of 004's BaseFormTemplates is not written yet):
/// a bookmark tap goes through FormsManager, as that subclass would.
/// </summary>
public class OrderFormTemplates : BaseFormTemplates
{
    public override async void OnBookmarkIconClick(CommonFormManagerTemplate template)
        => UpdateTemplatesList(await Resolve<IFormsManager>().BookmarkTemplateAsync(template));

    public override void OnTemplateItemClick(CommonFormManagerTemplate template) { }
    public override int GetBookmarkIcon(bool bookmarked) => 0;
}

/// <summary>
/// Test double for the app's form editor activity (the 008 subclass of 004's BaseFormEditor is not written yet): it
/// saves through FormsManager, as that subclass would, and opens on a stand-in document holding the template's fields.
/// </summary>
public class OrderFormEditor : BaseFormEditor
{
    public static FormManagerFormData Form;

    public static OrderFormEditor Opened;

    public static (Guid Form, string Pdf) Completed;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        Opened = this;
        base.OnCreate(savedInstanceState);
    }

    public override Task<Guid> Save(FormStatus formStatus)
        => Resolve<IFormsManager>().SaveFormAsync(Form, PdfWrapperService.FormDetail, formStatus, PdfWrapperService.ImageNeedToBeUploaded);

    public override Task<string> GetOrDownloadImage(string fileName, bool isLocationPicture = false) => Task.FromResult<string>(null);
    public override void FormStatusCompleteActivity(Guid guid, string pdfFlattened) => Completed = (guid, pdfFlattened);
    public override Type GetFormNextActivity() => typeof(Activity);
    public override Task SaveAndSendNotifications(List<CommonFormEmployee> employees, bool toCustomer = false) => Task.CompletedTask;
    public override void DialogImageChoice() { }
}
