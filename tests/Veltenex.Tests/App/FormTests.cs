/*
 * Runs an order's forms through both the view models and the Android activities for the PDF
 * editor, the template list and the completion screen. Form screens are started from FormsHost,
 * whose StartActivity swaps the editor and template activities for SeenFormEditor and
 * SeenFormTemplates. SeenFormEditor records itself in a static field as it is created, so
 * EditorAsync can take hold of it once the main queue runs. EditorAsync then builds a one-page
 * document with six fields and loads it through PdfWrapperListeners. Tests fill fields by changing
 * elements and reporting them through those listeners, then check the saved result on the stub
 * server and through FormsProxy.
 */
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
using PSPDFKit.Annotations;
using PSPDFKit.Document;
using PSPDFKit.Forms;
using Mobile.Core.Common.Droid;
using Mobile.Core.DL;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;
using Veltenex.Mobile.Droid.Utilities.Form;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Document.Database;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Forms;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Forms;
using Veltenex.StubServer;
using Xunit;
using static Veltenex.Tests.App.AppFixture;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace Veltenex.Tests.App;

// The forms of an order, a new form from a template, reopening and saving a form, bookmarks, deleting a form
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
        // In read-only access mode, selecting even a viewable row raises no navigation, so
        // NavigatedAsync yields null.
        Assert.True(screen.IsReadOnlyAccessMode);
        Assert.Null(await NavigatedAsync(screen, () => screen.ItemSelectedCommand.ExecuteAsync(row)));
    }

    /// <summary>
    /// Waits for the form editor the app starts. The PDF SDK refuses its licence, so the editor closes; past that check the
    /// SDK's calls into the app's listeners (the returned stand-in for the SDK) load a stand-in document with the service
    /// checklist's fields.
    /// </summary>
    private static async Task<(FormEditor Editor, PdfWrapperListeners Sdk, PdfDocument Document)> EditorAsync()
    {
        // The main queue is pumped on every poll, because the activity's OnCreate, which sets
        // Last, only runs when queued work is processed.
        await Until(() => { RunMainQueue(); return SeenFormEditor.Last != null; });
        var editor = SeenFormEditor.Last;
        // Clearing Last stops a later EditorAsync call from picking up this same editor.
        SeenFormEditor.Last = null;
        // Checks two things in one assertion: the editor is finishing, and the licence toast was
        // shown.
        Assert.Equal([editor.IsFinishing, true], [true, Shown.Toasts.Contains(Resolve<IFormsStrings>().PdfLicenseIsNotValid)]);
        // Each widget sits 40 units below the previous one. Index 0 spans y 700 to 720, index 1
        // spans 660 to 680, and index 5 spans 500 to 520.
        WidgetAnnotation Widget(int i) => new(0, new RectF(200, 700 - 40 * i, 450, 720 - 40 * i));
        // The document is opened at the PDF path the editor was started with. Its field names are
        // the keys that the saved form values are later read by, such as Condition and
        // TechSignature.
        var document = new PdfDocument(editor.Intent.GetStringExtra(BaseFormEditor.PDF_PATH), 1,
        [
            new FormField("CustomerName", [new TextFormElement(Widget(0))]), new FormField("OrderNumber", [new TextFormElement(Widget(1))]),
            new FormField("FiltersChanged", [new CheckBoxFormElement(Widget(2))]),
            new FormField("Condition", [new ComboBoxFormElement(Widget(3), [new FormOption("Good", "Good"), new FormOption("Fair", "Fair"), new FormOption("Poor", "Poor")])]),
            new FormField("TechSignature", [new SignatureFormElement(Widget(4))]), new FormField("SitePhoto", [new PushButtonFormElement(Widget(5))]),
        ]);
        // Loading the document through the listeners is what hands its fields to the editor's
        // PdfWrapperService. The same listeners are returned so tests can report later element
        // changes.
        var sdk = new PdfWrapperListeners(editor.PdfWrapperService);
        sdk.OnDocumentLoaded(document);
        return (editor, sdk, document);
    }

    /// <summary>
    /// The templates screen as the order's forms screen opens it (FormUtil, once the templates are on the device).
    /// </summary>
    private static async Task<FormTemplates> TemplatesAsync(OrderFormsOpenTemplatesNavigationParameter param)
    {
        // Polls the local database until at least one template is stored. Result blocks inside the
        // poll because Until's predicate is synchronous.
        await Until(() => Resolve<DatabaseProxy>().AllWithChildrenAsync<FormManagerTemplate>().Result.Any());
        // FormUtil starts the template activity from a new FormsHost, so it comes up as
        // SeenFormTemplates. Running the main queue creates it, and it is then the current
        // activity.
        await new FormUtil(new FormsHost(), param.OrderId).StartActivityFormTemplates(param.ClientId);
        RunMainQueue();
        return (FormTemplates)ActivityThread.Current;
    }

    [Fact]
    public async Task NewFormFromATemplateIsPrefilledFilledInAndSaved()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        var opened = await NavigatedAsync(screen, () => screen.CreateNewFormCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.OrderFormsTemplates, opened.NavigationRoute);
        var templates = await TemplatesAsync((OrderFormsOpenTemplatesNavigationParameter)opened.Param);

        // Picking the template starts the editor, which EditorAsync then catches.
        templates.OnTemplateItemClick(templates.AllFormManagerTemplate.Single(t => t.TemplateFormName == "Service checklist"));
        var (editor, sdk, document) = await EditorAsync();
        FillingOutFormArgs progress = null;
        editor.PdfWrapperService.OnFormFillingOut += args => progress = args;

        // The first field is filled in from the order before any editing.
        Assert.Equal("Harbor View Apartments", ((TextFormElement)document.FormElements[0]).Text);
        // Enters edit mode before any field is changed.
        editor.FindViewById<Button>(Resource.Id.StartEditMode).PerformClick();
        ((CheckBoxFormElement)document.FormElements[2]).Select();
        // The checkbox was ticked on the element just above. Reporting the element through the
        // listeners is how the editor's form data learns of the change.
        sdk.OnFormElementUpdated(document.FormElements[2]);
        ((ComboBoxFormElement)document.FormElements[3]).SelectedIndexes = [new Java.Lang.Integer(0)];
        sdk.OnFormElementUpdated(document.FormElements[3]);
        // After the two changes, 2 of the 3 required fields assigned to this user count as
        // complete.
        Assert.Equal((2, 3), (progress.RequiredFieldsAssignedToMeCompletedCount, progress.RequiredFieldsAssignedToMeCount));
        // Going back shows a list dialog. Clicking item 1 picks the choice that saves the form as
        // a draft, and PerformItemClick returns true only if a click listener handled it.
        editor.GoBack();
        var dialog = Shown.Dialogs.Last();
        Assert.True(dialog.Window.DecorView.FindViewById<ListView>(Resource.Id.lv_items).PerformItemClick(null, 1, 1));

        // Saving reaches the server asynchronously, so the test polls, under the ServerData lock,
        // until a form for this order is stored there.
        await Until(() => { lock (ServerData) return ServerData.Forms.Any(f => Store.FormOrderId(f.AsObject()) == order.ToString()); });
        var saved = (await ServerOrderAsync(order)).OrderForms.Single();
        // The forms list refreshes to show the new form. The template screen is then finished and
        // the queue run, so that activity closes.
        await Until(() => screen.ItemsCollection.Single().Title == "Service checklist");
        templates.Finish();
        RunMainQueue();
        var values = (await Resolve<FormsProxy>().GetFormAsync(saved.FormId)).Data.Single().PdfObjList.ToDictionary(f => f.FieldId, f => f.FieldValue);
        // OrderNumber holds the order's number 10231 without any edit. The checkbox is saved as
        // the string "true", and the combo box as its first option.
        Assert.Equal(("Draft", "true", "Good", "10231"), (saved.Status, values["FiltersChanged"], values["Condition"], values["OrderNumber"]));
    }

    [Fact]
    public async Task PdfFieldWithoutAFormObjectCannotBeClickedAndItsChangeIsIgnored()
    {
        // Opens a new form for template 1 and client c1 directly, without going through the list
        // screens.
        await new FormUtil(new FormsHost(), await OrderOnDeviceAsync("o1")).OpenNewFormAsync(1, Seeded("c1"));
        var (editor, sdk, _) = await EditorAsync();
        editor.FindViewById<Button>(Resource.Id.StartEditMode).PerformClick();
        // This element belongs to a Remarks field that the service checklist has no form object
        // for, and its text is changed outside the editor.
        var stray = new TextFormElement(new WidgetAnnotation(0, new RectF(200, 400, 450, 420)));
        _ = new FormField("Remarks", [stray]);
        stray.SetText("Left in the PDF");

        sdk.OnFormElementUpdated(stray);
        // An element without a form object can be neither clicked nor selected.
        Assert.Equal([false, false], [sdk.IsFormElementClickable(stray), sdk.OnPrepareFormElementSelection(stray)]);
    }

    [Fact]
    public async Task OrderImageSelectedInThePickerFillsTheImageField()
    {
        var order = await OrderOnDeviceAsync("o1");
        var files = Resolve<ICoreDocumentFilesystemManager>();
        // A 40x30 PNG is written to the order's documents and recorded as a document, so it shows
        // in the order's document picker.
        using (var image = new SKBitmap(40, 30)) files.SaveDocument(image.Encode(SKEncodedImageFormat.Png, 100).ToArray(), order, "roof.png");
        await Resolve<IDocumentManager>().SaveNewDocument(order, "roof.png", new DocumentType(), 0, null);
        await new FormUtil(new FormsHost(), order).OpenNewFormAsync(1, Seeded("c1"));
        var (editor, _, _) = await EditorAsync();
        // The image field is made the current selection first, because OnImageSelected acts on
        // that selection.
        var field = editor.PdfWrapperService.CurrentSelectedPDFObject = editor.FormData.GetAllPdfObject().Single(f => f.FieldType == "ImageFile");
        editor.OnImageSelected(field);
        // Item 2 of the source dialog adds the document picker fragment to the editor, as the next
        // assertion shows.
        Shown.Dialogs.Last().Window.DecorView.FindViewById<ListView>(Resource.Id.GeneralLV).PerformItemClick(null, 2, 2);
        RunMainQueue();
        // The picker was handed the order's id as its navigation parameter.
        Assert.True(editor.SupportFragmentManager.Fragments.OfType<OrderFormDocumentPickerFragment>().Single().TryGetNavigationParam(out Guid shownFor) && shownFor == order);

        // The editor has closed at the licence check: its picker opens in an open activity, as the editor holds it.
        Application.Context.StartActivity(new Intent(Application.Context, typeof(AndroidX.AppCompat.App.AppCompatActivity)));
        RunMainQueue();
        var host = (FragmentActivity)ActivityThread.Current;
        // The same picker, with the same order id, is added to the new activity's content view.
        var picker = new OrderFormDocumentPickerFragment();
        picker.AddNavigationParam(order);
        host.SupportFragmentManager.BeginTransaction().Add(Android.Resource.Id.Content, picker).Commit();
        RunMainQueue();
        var list = (ViewGroup)host.FindViewById(Resource.Id.form_document_picker_recyclerview);
        // Finds the row whose file name is roof.png among the recycler's visible children. It
        // returns null until the list has loaded.
        View Row() => Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt).FirstOrDefault(r => r.FindViewById<TextView>(Resource.Id.fileNameTextView).Text == "roof.png");
        await Until(() => { RunMainQueue(); return Row() != null; });
        Row().PerformClick();
        // Waits until the preview fragment is on top with its file path set, because pressing
        // select before that has no file to pick.
        await Until(() => { RunMainQueue(); return host.SupportFragmentManager.Fragments.Last() is OrderFormImagePreviewFragment { FilePath: not null }; });
        host.FindViewById(Resource.Id.form_image_preview_select_button).PerformClick();
        host.Finish();
        RunMainQueue();
        // After selection, the image field's value is a path under the local form database folder,
        // and the file there holds the same bytes as roof.png.
        Assert.Equal(File.ReadAllBytes(files.GetFileFullPath(order, "roof.png")),
            File.ReadAllBytes(Resolve<IPathUtility>().GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, field.FieldValue)));
    }

    [Fact]
    public async Task DraftReopenedIsSignedCompletedAndSavedWithItsSignatureImage()
    {
        var order = await OrderOnDeviceAsync("o8");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        // Selecting form 502 routes to opening the form rather than viewing it.
        var opened = await NavigatedAsync(screen, () => screen.ItemSelectedCommand.ExecuteAsync(screen.ItemsCollection.Single(f => f.Entity.FormId == 502)));
        Assert.Equal(NavigationRoutes.OrderFormsOpenForm, opened.NavigationRoute);

        await new FormUtil(new FormsHost(), order).GetAndOpenForm(((OrderOpenFormNavigationParameter)opened.Param).Form);
        var (editor, sdk, document) = await EditorAsync();
        var start = editor.FindViewById<Button>(Resource.Id.StartEditMode);
        // For this reopened form the start button offers to edit a draft.
        Assert.Equal(Resolve<IFormsStrings>().EditDraft, start.Text);
        start.PerformClick();
        ((ComboBoxFormElement)document.FormElements[3]).SelectedIndexes = [new Java.Lang.Integer(1)];
        // Index 1, set just above, is the second option, Fair.
        sdk.OnFormElementUpdated(document.FormElements[3]);
        // The signature pad hands back its image; the editor puts it in the selected signature field.
        var signature = System.IO.Path.Combine(Resolve<IPathUtility>().GetPath(DocumentPaths.Sign), "pad.png");
        // A 60x20 black PNG is written into the signature folder as the pad's image.
        using (var image = new SKBitmap(60, 20)) { image.Erase(SKColors.Black); File.WriteAllBytes(signature, image.Encode(SKEncodedImageFormat.Png, 100).ToArray()); }
        editor.PdfWrapperService.CurrentSelectedPDFObject = editor.FormData.GetAllPdfObject().Single(f => f.FieldType == "Signature");
        editor.PdfWrapperService.AddSignature(signature);
        // Completing shows a confirmation dialog, and its button -1, the positive button,
        // confirms.
        editor.FindViewById<Button>(Resource.Id.ButtonComplete).PerformClick();
        ((AndroidX.AppCompat.App.AlertDialog)Shown.Dialogs.Last()).GetButton(-1).PerformClick();

        // Completion starts the FormComplete screen. Polling with RunMainQueue lets that activity
        // be created.
        await Until(() => { RunMainQueue(); return ActivityThread.Current is FormComplete; });
        var complete = (FormComplete)ActivityThread.Current;
        Assert.True(File.Exists(complete.Intent.GetStringExtra(BaseFormComplete.PDFPATH)));
        complete.Finish();
        RunMainQueue();
        var saved = (await ServerOrderAsync(order)).OrderForms.Single(f => f.FormId == 502);
        var values = (await Resolve<FormsProxy>().GetFormAsync(502)).Data.Single().PdfObjList.ToDictionary(f => f.FieldId, f => f.FieldValue);
        Assert.Equal(("Complete", "Fair"), (saved.Status, values["Condition"]));
        // The signature field's value names an image on the server, and the downloaded image is as
        // long as the PNG written above.
        Assert.Equal(File.ReadAllBytes(signature).Length, (await Resolve<FormsProxy>().DownloadImage(values["TechSignature"])).Length);
    }

    [Fact]
    public async Task BookmarkedTemplateShowsUnderBookmarksAndTheServerKeepsItUntilUnbookmarked()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await TemplatesAsync(new OrderFormsOpenTemplatesNavigationParameter(order, Seeded("c1")));
        var bookmarks = screen.FindViewById(Resource.Id.FavoriteSection);
        // With no bookmark yet, the bookmarks section is hidden.
        Assert.Equal(ViewStates.Gone, bookmarks.Visibility);

        // Clicking the star twice turns the bookmark on and then off. The section shows or hides
        // at once, while the server's bookmark set, with entries like 1/TECH1, catches up
        // asynchronously and is polled.
        foreach (var bookmarked in new[] { true, false })
        {
            screen.FindViewById(Resource.Id.CustomCategory).FindViewById(Resource.Id.FavoriteImage).PerformClick();
            Assert.Equal(bookmarked ? ViewStates.Visible : ViewStates.Gone, bookmarks.Visibility);
            await Until(() => { lock (ServerData) return ServerData.Bookmarks.Contains("1/TECH1") == bookmarked; });
        }
        screen.Finish();
        RunMainQueue();
    }

    [Fact]
    public async Task DraftFormDeletedAfterConfirmingLeavesTheListAndTheServer()
    {
        var order = await OrderOnDeviceAsync("o8");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        // Calls are cleared so the check below sees only this long press. Long-pressing form 504
        // offers no action sheet.
        Fake.ClearCalls();
        await screen.LongPressCommand.ExecuteAsync(screen.ItemsCollection.Single(f => f.Entity.FormId == 504));
        Assert.Empty(Fake.Called("ShowActionSheetAsync"));
        // The queued delete is the choice that the action sheet for form 503 returns.
        Fake.Answers.Enqueue(Veltenex.Mobile.Core.Services.ActionSheet.Enums.OrderFormsActionType.DeleteForm);

        await screen.LongPressCommand.ExecuteAsync(screen.ItemsCollection.Single(f => f.Entity.FormId == 503));
        // The third argument of the confirmation call is the destructive action, and running it
        // acts as the user confirming.
        await ((Func<Task>)Fake.Called("WithDestructiveAction").Single()[2])();

        Assert.DoesNotContain(screen.ItemsCollection, f => f.Entity.FormId == 503);
        Assert.Contains(Fake.Called("ShowToast"), args => (string)args[0] == AppStrings.FormDeleted);
        Assert.DoesNotContain((await ServerOrderAsync(order)).OrderForms, f => f.FormId == 503);
    }

    [Fact]
    public async Task CompletedFormIsEmailedToAnAddedAddress()
    {
        await OrderOnDeviceAsync("o8");
        // Fetches form 504's completed PDF from the server and writes it into the flattened-form
        // folder, from which the completion screen reads it.
        var pdf = System.IO.Path.Combine(Resolve<IPathUtility>().GetPath(DocumentPaths.FormFlattenPDFFolder), "504.pdf");
        File.WriteAllBytes(pdf, await Resolve<FormsProxy>().GetCompletedForm("504"));
        var intent = new Intent(Application.Context, typeof(FormComplete));
        intent.PutExtra(BaseFormComplete.GUID, Seeded("f4").ToString());
        intent.PutExtra(BaseFormComplete.PDFPATH, pdf);
        intent.PutExtra(BaseFormComplete.FORMNAME, "Service checklist");
        intent.PutExtra(BaseFormComplete.TEMPLATENAME, "Service checklist");
        intent.PutExtra(FormComplete.FORM_ID, "504");
        Application.Context.StartActivity(intent);
        RunMainQueue();
        var screen = (BaseFormComplete)ActivityThread.Current;
        var send = screen.FindViewById(Resource.Id.SendButtonBottomViewRight);
        // Send is disabled until an address has been added.
        Assert.False(send.Enabled);

        screen.FindViewById(Resource.Id.AddEmail).PerformClick();
        var prompt = (AndroidX.AppCompat.App.AlertDialog)Shown.Dialogs.Last();
        var address = Views(prompt.Window.DecorView).OfType<EditText>().Single();
        // An invalid address keeps the prompt's positive button disabled, and a valid one enables
        // it.
        address.Text = "not an address";
        Assert.False(prompt.GetButton(-1).Enabled);
        address.Text = "ap@harborview.example";
        prompt.GetButton(-1).PerformClick();
        Assert.True(send.Enabled);
        send.PerformClick();

        // The completion message comes on the main queue once the e-mail is queued.
        await Until(() => { RunMainQueue(); return Shown.Dialogs.Last() is Android.App.AlertDialog { IsShowing: true }; });
        await FlushedAsync();
        // Reads the last mail the stub server recorded. Its To field is a JSON array of addresses.
        var mail = PaymentTests.LastMail();
        Assert.Equal(("[\"ap@harborview.example\"]", "Service checklist"), (mail["To"].ToJsonString(), (string)mail["Subject"]));
        screen.Finish();
        RunMainQueue();
    }

    /// <summary>
    /// Walks the view tree depth first, each group before its children. For example, a group
    /// holding two text fields yields the group, then both fields.
    /// </summary>
    private static IEnumerable<View> Views(View view)
        => view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Views(group.GetChildAt(i))).Prepend(view) : [view];
}

/// <summary>
/// Test double for the activity the order's screens live in: the form screens it starts are the app's own, the editor and
/// the templates screen as subclasses that only keep hold of the editor past the PDF SDK's licence check.
/// </summary>
public class FormsHost : BaseCoreCompatActivity
{
    /// <summary>
    /// No layout or toolbar resource is given, because this host only starts activities.
    /// </summary>
    protected override int LayoutResource => 0;
    protected override int ToolbarResource => 0;

    public override void StartActivity(Intent intent) => base.StartActivity(Seen(intent));

    /// <summary>
    /// Every activity the host starts passes through here. FormEditor and FormTemplates are swapped
    /// for their subclasses, and any other intent is returned unchanged.
    /// </summary>
    public static Intent Seen(Intent intent)
    {
        if (intent.ComponentType == typeof(FormEditor))
            intent.ComponentType = typeof(SeenFormEditor);
        else if (intent.ComponentType == typeof(FormTemplates))
            intent.ComponentType = typeof(SeenFormTemplates);
        return intent;
    }
}

public class SeenFormTemplates : FormTemplates
{
    /// <summary>
    /// Its own starts go through Seen as well, so the editor it opens is a SeenFormEditor.
    /// </summary>
    public override void StartActivity(Intent intent) => base.StartActivity(FormsHost.Seen(intent));
}

public class SeenFormEditor : FormEditor
{
    /// <summary>
    /// Holds the most recently created editor. It is set before base.OnCreate runs, so it is kept
    /// even when the editor finishes during creation.
    /// </summary>
    public static SeenFormEditor Last;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        Last = this;
        base.OnCreate(savedInstanceState);
    }
}
