using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Droid;
using Newtonsoft.Json;
using PSPDFKit.Annotations;
using PSPDFKit.Document;
using PSPDFKit.Forms;
using PSPDFKit.UI;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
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
        var context = SynchronizationContext.Current;
        Application.Context.StartActivity(intent);
        MainQueue.RunUntilIdle();
        SynchronizationContext.SetSynchronizationContext(context); // the test thread ran the main queue; it goes on as a test
        var editor = OrderFormEditor.Opened;
        Assert.Equal([editor.IsFinishing, true], [true, Shown.Toasts.Contains(Resolve<global::Mobile.Core.Forms.Common.Interfaces.IFormsStrings>().PdfLicenseIsNotValid)]);
        var sdk = new PdfWrapperListeners(editor.PdfWrapperService);
        sdk.OnDocumentLoaded(document);
        return (editor, sdk, document);
    }

    [Fact]
    public async Task NewFormFromATemplateIsPrefilledFilledInAndSaved()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<OrderFormsViewModel>(new OrderNavigationParameter(order));
        NavigationArgs opened = null;
        screen.NavigationEvent += (_, e) => opened = e;
        await screen.CreateNewFormCommand.ExecuteAsync(null);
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
        await FlushedAsync();
        var saved = (await Resolve<WorkOrderProxy>().GetWorkOrderDetailAsync([order])).Data[0].OrderForms.Single();
        var values = (await Resolve<FormsProxy>().GetFormAsync(saved.FormId)).Data.Single().PdfObjList.ToDictionary(f => f.FieldId, f => f.FieldValue);
        Assert.Equal(("Draft", "true", "Good", "10231"), (saved.Status, values["FiltersChanged"], values["Condition"], values["OrderNumber"]));
    }
}

/// <summary>
/// Test double for the app's form editor activity (the 008 subclass of 004's BaseFormEditor is not written yet): it
/// saves through FormsManager, as that subclass would, and opens on a stand-in document holding the template's fields.
/// </summary>
public class OrderFormEditor : BaseFormEditor
{
    public static FormManagerFormData Form;

    public static OrderFormEditor Opened;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        Opened = this;
        base.OnCreate(savedInstanceState);
    }

    public override Task<Guid> Save(FormStatus formStatus)
        => Resolve<IFormsManager>().SaveFormAsync(Form, PdfWrapperService.FormDetail, formStatus, PdfWrapperService.ImageNeedToBeUploaded);

    public override Task<string> GetOrDownloadImage(string fileName, bool isLocationPicture = false) => Task.FromResult<string>(null);
    public override void FormStatusCompleteActivity(Guid guid, string pdfFlattened) { }
    public override Type GetFormNextActivity() => typeof(Activity);
    public override Task SaveAndSendNotifications(List<CommonFormEmployee> employees, bool toCustomer = false) => Task.CompletedTask;
    public override void DialogImageChoice() { }
}
