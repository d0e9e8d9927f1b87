/*
 * Wraps a PSPDFKit PdfFragment so it can present and edit a fillable form. InitPdf builds the
 * viewer configuration and fragment, then registers one listener object along with the drawable
 * and overlay providers. DocumentLoaded wires the form data once the document is open, and Destroy
 * unregisters the listeners. Each PDFObject in FormDetail is mapped to its PSPDFKit FormElement
 * through FindField, and most public methods go through that lookup before they read or write a
 * field. Field highlights are not written into the PDF. They are kept as AnnotationModel and
 * overlay lists that ShowCustomAnnotions rebuilds under a lock and UpdateAnnotation patches one
 * field at a time. Images and signatures become stamp annotations or push-button bitmaps, tracked
 * by element name so they can be replaced or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Net;
using AndroidX.Fragment.App;
using Java.Interop;
using Java.IO;
using Java.Util;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using PSPDFKit.Annotations;
using PSPDFKit.Annotations.Actions;
using PSPDFKit.Configuration.Activity;
using PSPDFKit.Document;
using PSPDFKit.Document.Processor;
using PSPDFKit.Forms;
using PSPDFKit.Listeners;
using PSPDFKit.UI;
using PSPDFKit.UI.Drawable;
using PSPDFKit.UI.Inspector;
using PSPDFKit.UI.Overlay;
using PSPDFKit.UI.SpecialMode.Manager;
using PSPDFKit.UI.Toolbar;
using static System.String;

namespace Mobile.Core.Forms.Droid
{
    /// <summary>
    /// Android implementation of PDFBase on top of PSPDFKit. It inherits ViewMode, TechRoles,
    /// IsEditingAllowed, ShowBordersAndOutLines, ReloadData, UpdateActualValue and
    /// SetImageToUpload, and relies on them for field styling and for writing values back into
    /// FormDetail.
    /// </summary>
    public class PdfWrapperService : PDFBase
    {
        /// <summary>
        /// Resolved from the TinyIoC container when the instance is constructed, so an
        /// IFormsStrings registration must exist before the wrapper is created. It supplies the
        /// button captions and the toast text used below.
        /// </summary>
        private readonly IFormsStrings FormsStrings = TinyIoC.TinyIoCContainer.Current.Resolve<IFormsStrings>();

        //
        // Summary:
        //     Wrapper adapter for PSPDFkit
        public BaseFormEditor Activity;
        public Context Context;
        public PdfFragment Fragment;

        public PdfConfiguration Configuration;

        //
        // Summary:
        //     Current PSPDFKit document being shown
        public PSPDFKit.Document.IPdfDocument Document;

        //
        // Summary:
        //     Custom Drawable Annotations to be applied to all pages of the document
        public AnnotationDrawableProvider AnnotationDrawableProvider;

        //
        // Summary:
        //     Custom overlay provieder
        public OverlayProvider OverlayViewProvider;

        /// <summary>
        /// Stamp annotations this class has added for image or signature fields, keyed by
        /// FormElement.Name. InsertImageAnnotation uses an entry to remove the previous stamp
        /// before adding a new one. DeleteImageFile removes the stamp and sets the entry to null
        /// but keeps the key.
        /// </summary>
        public Dictionary<string, PSPDFKit.Annotations.Annotation> OverlayCustomAnnotation = new Dictionary<string, PSPDFKit.Annotations.Annotation>();
        /// <summary>
        /// Supplied by the constructor. SetImageFile calls it with a stored file name and the
        /// object's IsImageFromCoreApp flag and expects a local file path back. A null or missing
        /// path makes SetImageFile fall back to a placeholder image.
        /// </summary>
        private readonly Func<string, bool, Task<string>> GetOrDownloadImage;
        //
        // Summary:
        //     PathUtility object
        public IPathUtility PathUtility = TinyIoC.TinyIoCContainer.Current.Resolve<IPathUtility>();

        //
        // Summary:
        //     Specifies wether automatic zooming to active element is to be performed
        public bool ShouldZoomToCurrentElement;

        //
        // Summary:
        //     This action fires when the user has zoomed into document
        //     param name="float" The zoom percentage. e.g. 180% == 1.8F, or 50% = 0.5F;
        public Action<float> OnZoomChanged { get; set; }

        //
        // Summary:
        //     This action is executed when an image annotation is selected
        //     param name="float" Pdf Object
        public Action<PDFObject> OnImageSelected { get; set; }

        //
        // Summary:
        //     This action is executed when an image annotation is selected
        //     param name="float" Pdf Object, int Width, int Height
        public Action<PDFObject, int, int> OnSignatureSelected { get; set; }

        //
        // Summary:
        //     Save picture manager object
        public SavingPictureManager SavingPictureManager;

        //
        // Summary:
        //     Event raised when current pdf object selection changes
        //     param name="SelectedPdfObjEventArgs" The new and old selected pdf objects
        public event EventHandler<SelectedPdfObjEventArgs> PDFObjectSelectionChanged;

        //
        // Summary:
        //     Set to true when not loading existing form
        public bool IsNewForm { get; set; }

        //
        // Summary:
        //     this is the selected pdf object
        public PDFObject CurrentSelectedPDFObject
        {
            // Returns the last value assigned. Fields are not selected here; callers such as
            // OpenItemSelector assign this property.
            get => _pdfObject;
            set
            {
                // The previous value is captured before the overwrite so that subscribers receive
                // both the new object and the old one in the event args.
                var oldPdfObject = _pdfObject;
                _pdfObject = value;
                var args = new SelectedPdfObjEventArgs(_pdfObject, oldPdfObject);
                // Raised on every assignment, including when the same object or null is assigned
                // again. Handlers must therefore tolerate repeated and null notifications.
                PDFObjectSelectionChanged?.Invoke(this, args);
            }
        }

        //
        // Summary:
        //     Form Detail
        public CommonFormManagerFormData FormDetail { get; set; }

        /// <summary>
        /// One density-independent pixel converted to device pixels. CreateAnnotationModel uses it
        /// to adjust the highlight rectangle of selected or no-edit choice fields.
        /// </summary>
        private int AnnotationPadding => Activity.DipsToPixels(1);

        //
        // Summary:
        //     Pdf exit listener provider, only initialize it on Pdf load
        private PdfWrapperListeners PdfWrapperListeners { get; set; }

        //
        // Summary:
        //     Empty Bitmap to use when image file field is deleted
        private Bitmap EmptyBitmap => Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);

        /// <summary>
        /// Guards ShowCustomAnnotions so that only one thread at a time clears and refills the two
        /// shared provider lists.
        /// </summary>
        private object _locker = new object();

        //
        // Summary:
        //     Currently selected pdf object
        private PDFObject _pdfObject;

        //
        // Summary:
        //     Creates and instance of the wrapper class
        public PdfWrapperService(Context context, Action<float> onZoom, Action<PDFObject> onImageSelected, Action<PDFObject, int, int> onSignatureSelected, Func<string, bool, Task<string>> getImage)
        {
            // The same context is stored twice: once as a plain Context for views and intents, and
            // once cast to BaseFormEditor for fragment, colour, keyboard and picker calls.
            Context = context;
            // Direct cast, so the context passed in must be a BaseFormEditor activity. Any other
            // context throws InvalidCastException here.
            Activity = (BaseFormEditor)Context;
            OnZoomChanged = onZoom;
            OnImageSelected = onImageSelected;
            OnSignatureSelected = onSignatureSelected;
            GetOrDownloadImage = getImage;
        }

        //
        // Summary:
        //     Initializes the confiuration and fragment for the Pdf screen
        //     param name="Android.Net.Uri" The Uri used to init the pdf
        public void InitPdf(Android.Net.Uri docUri)
        {
            // Vertical, page-by-page scrolling that fits the page width, with scrollbars shown and
            // the sign-here overlay turned off. The same configuration is used only when a new
            // fragment has to be created below.
            Configuration = new PdfConfiguration.Builder()
                .ScrollbarsEnabled(true)
                .ScrollDirection(PSPDFKit.Configuration.Page.PageScrollDirection.Vertical)
                .ScrollMode(PSPDFKit.Configuration.Page.PageScrollMode.PerPage)
                .ShowSignHereOverlay(false)
                .FitMode(PSPDFKit.Configuration.Page.PageFitMode.FitToWidth)
                .Build();

            // Reuses a PdfFragment already hosted in the viewer frame, so a second InitPdf on the
            // same activity does not add a duplicate fragment.
            Fragment = Activity.SupportFragmentManager.FindFragmentById(Resource.Id.PdfViewerFrame)?.JavaCast<PdfFragment>();

            // Only when no fragment is attached is a new one created from the document Uri and
            // added to the frame. A reused fragment keeps the document and configuration it
            // already had.
            if (Fragment == null)
            {
                Fragment = PSPDFKit.UI.PdfFragment.NewInstance(docUri, Configuration);
                Activity.SupportFragmentManager
                    .BeginTransaction()
                    .Add(Resource.Id.PdfViewerFrame, Fragment)
                    .Commit();
            }

            // One listener instance receives document, form-element click, selection, update,
            // editing-mode and scroll callbacks. Destroy removes this same instance, so the field
            // must not be replaced between InitPdf and Destroy.
            PdfWrapperListeners = new PdfWrapperListeners(this);
            Fragment.AddDocumentListener(PdfWrapperListeners);
            Fragment.AddOnFormElementClickedListener(PdfWrapperListeners);
            Fragment.AddOnFormElementSelectedListener(PdfWrapperListeners);
            Fragment.AddOnFormElementUpdatedListener(PdfWrapperListeners);
            Fragment.AddOnFormElementEditingModeChangeListener(PdfWrapperListeners);
            Fragment.AddDocumentScrollListener(PdfWrapperListeners);

            // The drawable provider paints the AnnotationModel list over the pages.
            // ShowCustomAnnotions and UpdateAnnotation fill that list, and it stays empty until
            // the document has loaded.
            AnnotationDrawableProvider = new AnnotationDrawableProvider(Context, Fragment);
            Fragment.AddDrawableProvider(AnnotationDrawableProvider);
            var inspectorCoordinatorLayout = Activity.FindViewById<PropertyInspectorCoordinatorLayout>(Resource.Id.inspectorCoordinatorLayout);

            // The overlay provider hosts real Android views, such as the drop-down buttons made by
            // CreateOverlayViewModel, positioned on the page.
            OverlayViewProvider = new OverlayProvider(Context, Fragment);
            Fragment.AddOverlayViewProvider(OverlayViewProvider);
        }

        //
        // Summary:
        //     Document loaded listener. Configures the form field sal values
        public void DocumentLoaded()
        {
            // Runs once the document is open. FormDetail and IsNewForm must be set beforehand
            // because every step reads them. Keystroke actions go first, then the stored values
            // are loaded, and only then are highlights drawn, so styles reflect the loaded values.
            SetupTextFields();
            ReloadData(FormDetail, IsNewForm);
            ShowCustomAnnotions();

            // Created only here, which means AddSignature and AddImage rely on DocumentLoaded
            // having run before they remove an old image file.
            SavingPictureManager = new SavingPictureManager(PathUtility, FormDetail);
        }

        public override void ChangeBackground(PDFObject pdfObject, FieldStyle fieldStyle)
        {
        }

        public override void ChangeSelectionBackground(string hexColor = null)
        {
        }

        //
        // Summary:
        //     finds the pdf object being acted on from the form element object
        //     param name="PSPDFKit.Forms.FormElement" The Form Element
        //    returns:
        //     The Form Element
        public PDFObject GetPDFObjectFromFormElement(FormElement formElement)
        {
            // Looks up the form model entry for a PSPDFKit element. The match is by fully
            // qualified field name, refined by export value for radio buttons and by position for
            // multi-widget check boxes, because those share one field name across several widgets.
            var pdfField = formElement.FormField;
            PDFObject currentPdfObject = null;

            // A radio group has one field name for all its buttons, so the export value picks the
            // exact option. For example, the element with export value "Yes" maps to the PDFObject
            // whose FieldExportValue is "Yes".
            if (formElement.Type == FormType.Radiobutton && !formElement.JavaCast<RadioButtonFormElement>().ExportValue.IsEmpty())
            {
                var exportValue = formElement.JavaCast<RadioButtonFormElement>().ExportValue;
                currentPdfObject = FormDetail.GetAllPdfObject(true)
                    .FirstOrDefault(i => i.GetPdfFieldName() == pdfField.FullyQualifiedName &&
                    i.FieldExportValue == exportValue);

            }
            else if (formElement.Type == FormType.Checkbox && formElement.FormField.FormElements.Count > 1)
            {
                try
                {
                    // Unlike the other branches, this one passes false to GetAllPdfObject. The
                    // resulting list is ordered so that position n corresponds to the nth widget
                    // of the check-box field.
                    var orderedChoices = FormDetail.GetAllPdfObject(false)
                   .Where(i => i.GetPdfFieldName() == pdfField.FullyQualifiedName).ToList();

                    // The widget position is read from the last dot-separated part of the element
                    // name. For example, a name ending in ".2" selects orderedChoices[2].
                    var indexOfForm = int.Parse(formElement.Name.Split('.').Last());

                    // A name whose last part is not numeric, or an index beyond the list, throws.
                    // The catch below then falls back to the first object with the field name.
                    currentPdfObject = orderedChoices[indexOfForm];
                }
                catch (Exception)
                {
                    //Just load initial object
                    currentPdfObject = FormDetail.GetAllPdfObject(true)
                        .FirstOrDefault(i => i.GetPdfFieldName() == pdfField.FullyQualifiedName);
                }
            }
            else
            {
                // Text, combo, list, signature and single-widget check-box fields have one model
                // entry per name, so the first match is used. The result is null when the form
                // model has no such field.
                currentPdfObject = FormDetail.GetAllPdfObject(true)
                .FirstOrDefault(i => i.GetPdfFieldName() == pdfField.FullyQualifiedName);
            }

            return currentPdfObject;
        }

        //
        // Summary:
        //     Saves A flatten pdf version of the The pdf form
        //     param name="pathUtility" IPathUtility instance
        //     param name="flattenType" The Form form Flatten type FlattenType.Full or FlattenType.Facility
        //     param name="fileName" The actual name of the file
        //    returns:
        //     Path to where the flattened pdf is saved
        public string SaveFlattenPdf(IPathUtility pathUtility, FlattenType flattenType, string fileName)
        {
            // Writes pending edits first so that the processor reads the current state of the
            // document rather than the last saved one.
            Document.SaveIfModified();
            var saveLocation = FormUtilities.GetPdfFlattenPath(pathUtility, flattenType, fileName);

            // Any earlier flattened copy at the target path is deleted before processing writes
            // the new file.
            if (pathUtility.FileExists(saveLocation))
            {
                pathUtility.DeleteFile(saveLocation);
            }

            File destFile = new File(saveLocation);

            // Every annotation, form widgets included, is flattened into page content. The output
            // file is therefore a static copy whose fields can no longer be edited.
            var processorConfiguration = PdfProcessorTask.FromDocument(Document) //If no pages or page ranges are specified all pages will be processed.
                .ChangeAllAnnotations(PdfProcessorTask.AnnotationProcessingMode.Flatten);

            PdfProcessor.ProcessDocument(processorConfiguration, destFile);
            return saveLocation;
        }

        /// <summary>
        /// Maps a field style to the highlight border colour. Styles not listed here, such as
        /// Completed, keep the initial black border.
        /// </summary>
        private Android.Graphics.Color GetBorderColor(FieldStyle fieldStyle)
        {
            Android.Graphics.Color borderColor = Activity.GetColor(Resource.Color.blackBorderAnnot);
            if (fieldStyle == FieldStyle.Editable)
            {
                borderColor = Activity.GetColor(Resource.Color.greenBorderAnnot);
            }
            else if (fieldStyle == FieldStyle.ReadOnly)
            {
                borderColor = Activity.GetColor(Resource.Color.blackBorderAnnot);
            }
            else if (fieldStyle == FieldStyle.OfficeRoleEditable) //Red
            {
                borderColor = Activity.GetColor(Resource.Color.redBorderAnnot);
            }
            else if (fieldStyle == FieldStyle.FacilityRoleEditable) //Blue
            {
                borderColor = Activity.GetColor(Resource.Color.blueBorderAnnot);
            }
            else if (fieldStyle == FieldStyle.NoEdit)
            {
                borderColor = Activity.GetColor(Resource.Color.blackBorderAnnot);
            }
            else if (fieldStyle == FieldStyle.ConditionerField) //Yellow
            {
                borderColor = Activity.GetColor(Resource.Color.yellowBorderAnnot);
            }

            return borderColor;
        }

        /// <summary>
        /// Same mapping as GetBorderColor for the fill. The one difference is that NoEdit gets its
        /// own no-edit fill resource instead of the plain black fill.
        /// </summary>
        private Android.Graphics.Color GetFillColor(FieldStyle fieldStyle)
        {
            Android.Graphics.Color fillColor = Activity.GetColor(Resource.Color.blackFillAnnot);
            if (fieldStyle == FieldStyle.Editable)
            {
                fillColor = Activity.GetColor(Resource.Color.greenFillAnnot);
            }
            else if (fieldStyle == FieldStyle.ReadOnly)
            {
                fillColor = Activity.GetColor(Resource.Color.blackFillAnnot);
            }
            else if (fieldStyle == FieldStyle.OfficeRoleEditable) //Red
            {
                fillColor = Activity.GetColor(Resource.Color.redFillAnnot);
            }
            else if (fieldStyle == FieldStyle.FacilityRoleEditable) //Blue
            {
                fillColor = Activity.GetColor(Resource.Color.blueFillAnnot);
            }
            else if (fieldStyle == FieldStyle.NoEdit)
            {
                fillColor = Activity.GetColor(Resource.Color.blackNoEditFillAnnot);
            }
            else if (fieldStyle == FieldStyle.ConditionerField) //Yellow
            {
                fillColor = Activity.GetColor(Resource.Color.yellowFillAnnot);
            }

            return fillColor;
        }

        /// <summary>
        /// The reverse of GetPDFObjectFromFormElement, turning a model entry into the PSPDFKit
        /// widget. Callers treat a null result as a field that is not in the document.
        /// </summary>
        public FormElement FindField(PDFObject pdfOject)
        {
            FormElement element = null;

            // For a radio object with an export value, the element with the same export value is
            // picked from all the field's widgets.
            if (pdfOject.FieldType == "Radio" && !pdfOject.FieldExportValue.IsEmpty())
            {
                element = Document.FormProvider.GetFormFieldWithFullyQualifiedName(pdfOject.GetPdfFieldName()).FormElements
                    .FirstOrDefault(i => i.JavaCast<RadioButtonFormElement>().ExportValue == pdfOject.FieldExportValue);

            }
            else if (pdfOject.FieldType == "Checkbox")
            {
                var formField = Document.FormProvider.GetFormFieldWithFullyQualifiedName(pdfOject.GetPdfFieldName());

                if (formField != null && formField.FormElements.Count > 1)
                {
                    // For a check-box field with several widgets, the object's position among
                    // same-named entries is found by FieldId. That position is then used as the
                    // widget index, mirroring the name-suffix parsing in
                    // GetPDFObjectFromFormElement.
                    var orderedChoices = FormDetail.GetAllPdfObject(false)
                   .Where(i => i.GetPdfFieldName() == pdfOject.GetPdfFieldName()).ToList();

                    var indexOfForm = orderedChoices.FindIndex(i => i.FieldId == pdfOject.FieldId);

                    element = formField.FormElements[indexOfForm];
                }
                else
                {
                    // A single-widget check box, like every other field type below, resolves to
                    // the field's one FormElement.
                    element = formField?.FormElement;
                }
            }
            else
            {
                element = Document.FormProvider.GetFormFieldWithFullyQualifiedName(pdfOject.GetPdfFieldName())?.FormElement;
            }

            return element;
        }

        /// <summary>
        /// Entry point for taps on a field. It returns true when it opened an editor or consumed
        /// the tap, and false when the fragment's default handling should continue.
        /// </summary>
        public bool HandleSelectedOrClickedAction(PDFObject pdfObject)
        {
            //Signatures always open edit UI
            //Items Always open their relevent editors
            //AllFields States:
            //  if (Not Editable, return not handled)
            //  if (Not Selected) return not handled UI will handle selecting it
            //  if (Selected) Handle Action (open editor etc)
            //  Long Click should select than open editor always

            if (pdfObject == null)
            {
                // A tap that maps to no model entry is left to the fragment.
                return false;
            }

            FormElement currentFormElement = FindField(pdfObject);

            //First Handle If Selected Or Already Selected
            if (Fragment.SelectedFormElement != null && Fragment.SelectedFormElement.FullyQualifiedName == currentFormElement.FullyQualifiedName)
            {
                // A tap on the field that is already selected is handled as a second tap, which
                // forces the keyboard open for plain text fields.
                return HandleSelectedOrClickedAction(pdfObject, currentFormElement, true);
            }

            // Date fields, whether recognised by model type or by text input format, are not made
            // the fragment's selection before the date picker is shown. All other fields are
            // selected first.
            if (pdfObject.GetPdfObjectType() != "Date")
            {
                bool IsDateTypeField = currentFormElement.Type == FormType.Text &&
                    currentFormElement.JavaCast<TextFormElement>().InputFormat == TextInputFormat.Date;

                if (!IsDateTypeField)
                {
                    Fragment.SelectedFormElement = currentFormElement;
                }
            }

            // First tap on a field: forceKeyboardOpen is false, so a plain text field only gets
            // selected, while pickers still open.
            return HandleSelectedOrClickedAction(pdfObject, currentFormElement, false);
        }

        public bool HandleSelectedOrClickedAction(PDFObject currentPdfObject, FormElement p0, bool forceKeyboardOpen)
        {
            // When editing is off, or the field is not editable for the current roles and form
            // status, the tap is reported as handled so no editor opens.
            if (!IsEditingAllowed || !currentPdfObject.IsEditable(TechRoles, FormDetail.Status, false)) return true;

            if (p0.Type == FormType.Signature)
            {
                // The signature editor receives the widget's size in whole points, rounded and
                // made positive. For example, a 150.6 by -40.2 box gives 151 and 40.
                OnSignatureSelected?.Invoke(
                    currentPdfObject,
                    Math.Abs((int)Math.Round(p0.Annotation.BoundingBox.Width())),
                    Math.Abs((int)Math.Round(p0.Annotation.BoundingBox.Height()))
                );
                return true;
            }
            else if (p0.Type == FormType.Text)
            {
                var p0txt = p0.JavaCast<TextFormElement>();

                // Either signal, model type "Date" or the PDF text format, opens the date picker.
                // The picker is seeded with the current text and the format parsed from the
                // field's format script.
                if (currentPdfObject.GetPdfObjectType() == "Date" || p0txt.InputFormat == TextInputFormat.Date)
                {
                    var pdfDateFormat = GetDateFormatOfDateField(p0txt);

                    Activity.ShowDatePicker(p0txt.Text, pdfDateFormat);
                    return true;
                }
                else if (forceKeyboardOpen)
                {
                    Activity.ToggleKeyboard();
                    return true;
                }
            }
            else if (p0.Type == FormType.Pushbutton)
            {
                // Push buttons act as image fields, so the tap goes to the image-selection
                // callback supplied in the constructor.
                OnImageSelected?.Invoke(currentPdfObject);
                return true;
            }
            else if (p0.Type == FormType.Combobox || p0.Type == FormType.Listbox)
            {
                // The item selector opens, but the method still returns false, so the fragment's
                // own handling of the tap continues.
                OpenItemSelector(currentPdfObject);
            }

            return false;
        }

        public bool ClearSelectedPdfField()
        {
            // Leaves whatever editing mode or selection the fragment is in. The result is always
            // true.
            Fragment.ExitCurrentlyActiveMode();
            return true;
        }

        //
        // Summary:
        //     Selects the specified pdf object
        //     param name="PDFObject" The Field object
        public override void SelectField(PDFObject pdfObject)
        {
            // If FindField returns null, the fragment's selection is set to null, which clears it.
            FormElement annotation = FindField(pdfObject);

            Fragment.SelectedFormElement = annotation;
        }

        //
        // Summary:
        //     Force Zoom to currently selected field returns immediately if no field is selected
        public void ZoomCurrentPDFObject()
        {
            // The cast calls the PDFObject overload declared on PDFBase. That overload is
            // overridden below and resolves the element first.
            if (CurrentSelectedPDFObject != null)
                (this as PDFBase).ZoomTo(CurrentSelectedPDFObject);
        }

        //
        // Summary:
        //     Zooms to the specified FormElement
        public void ZoomTo(FormElement formElement)
        {
            var bounds = formElement.Annotation.BoundingBox;
            // ZoomBy takes a relative factor, so the target scale of 2 is divided by the current
            // scale. At a current zoom of 1.6 the factor is 1.25, which lands on 2x centred on the
            // field.
            var scaleFactor = 2F / GetZoom();

            Fragment.ZoomBy((int)bounds.CenterX(), (int)bounds.CenterY(), formElement.Annotation.PageIndex, scaleFactor, 0L);
        }


        //
        // Summary:
        //     Zooms towards a Pdf field
        public override void ZoomTo(PDFObject pdfObject)
        {
            var formElement = FindField(pdfObject);
            ZoomTo(formElement);
        }

        public void ResetZoom(float scaleFactor = 1F)
        {
            // Same relative conversion as ZoomTo, for any target scale. From 2.0 back to the
            // default 1.0 gives a factor of 0.5.
            var transformedScale = scaleFactor / GetZoom();

            if (CurrentSelectedPDFObject != null)
            {
                // With a selected field the zoom is centred on that field's page and bounds.
                // Otherwise it is centred on the view's pivot point on the current page.
                var element = FindField(CurrentSelectedPDFObject);
                var bounds = element.Annotation.BoundingBox;
                Fragment.ZoomBy((int)bounds.CenterX(), (int)bounds.CenterY(), element.Annotation.PageIndex, transformedScale, 0L);
            }
            else
            {
                Fragment.ZoomBy((int)Fragment.View.PivotX, (int)Fragment.View.PivotY, Fragment.PageIndex, transformedScale, 0L);
            }
        }

        //
        // Summary:
        //     Gets the current zoom scale
        public float GetZoom() => Fragment.GetZoomScale(Fragment.PageIndex);

        //
        // Summary:
        //     Gets the pdf fragment view instance
        public View GetPdfFragmentView => Fragment.View;

        //
        // Summary:
        //     Fills the field value based on the actual field type
        public void FillFieldValue(PDFObject pdfObject, ActualFieldValue actualFieldValue)
        {
            // Convenience overload: it looks up the widget and always refreshes and redraws the
            // field's highlight.
            var formElement = FindField(pdfObject);
            FillFieldValue(pdfObject, actualFieldValue, formElement, true, true);
        }

        //
        // Summary:
        //     Fills the field value based on the actual field type
        public void FillFieldValue(PDFObject pdfObject, ActualFieldValue actualFieldValue, FormElement formElement, bool updateCustomAnnotation, bool notify = true)
        {
            // Only text fields write into the PDF widget here. Every listed type stores the value
            // in FormDetail through UpdateActualValue. Types not listed store nothing but may
            // still refresh the highlight below.
            if (pdfObject.FieldType == "Text")
            {
                formElement.JavaCast<TextFormElement>().SetText(actualFieldValue.Text);
                UpdateActualValue(FormDetail, pdfObject.FieldId, actualFieldValue, true);
            }
            else if (pdfObject.FieldType == "Checkbox")
            {
                UpdateActualValue(FormDetail, pdfObject.FieldId, actualFieldValue, true);
            }
            else if (pdfObject.FieldType == "Dropdown")
            {
                UpdateActualValue(FormDetail, pdfObject.FieldId, actualFieldValue, true);
            }
            else if (pdfObject.FieldType == "Radio")
            {
                UpdateActualValue(FormDetail, pdfObject.FieldId, actualFieldValue, true);
            }
            else if (pdfObject.FieldType == "Signature")
            {
                // Unlike the other branches, the signature value is keyed by the currently
                // selected object's FieldId rather than by the pdfObject argument.
                UpdateActualValue(FormDetail, CurrentSelectedPDFObject.FieldId, actualFieldValue, true);
            }
            else if (pdfObject.FieldType == "ImageFile")
            {
                UpdateActualValue(FormDetail, pdfObject.FieldId, actualFieldValue, true);
            }

            // updateCustomAnnotation is passed on as the isSelected argument of UpdateAnnotation.
            // A refreshed field is therefore always drawn in its selected style.
            if (updateCustomAnnotation)
            {
                UpdateAnnotation(pdfObject, formElement, formElement.Annotation.PageIndex, updateCustomAnnotation, notify);
            }
        }

        //
        // Summary:
        //     Ads a signature reference to the currently selected field
        //     param name="signaturePath" Path to where the selected signature is stored on the mobile device
        public void AddSignature(string signaturePath)
        {
            // Acts on CurrentSelectedPDFObject, which must be set by the time the signature editor
            // returns its result.
            var formElement = FindField(CurrentSelectedPDFObject);

            // When the field already holds a file, that file is removed from local storage before
            // the new signature replaces it.
            if (CurrentSelectedPDFObject.IsFilled())
            {
                //remove the previous one
                var imggPath = CurrentSelectedPDFObject.FieldValue;
                var absoluteFilePath = PathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, imggPath);
                SavingPictureManager.SafelyRemoveImageFile(absoluteFilePath);
            }

            FormImageUpload imageUpload = null;
            //Apply Real inspection Value
            if (!signaturePath.IsEmpty())
            {
                // The stored name is a new GUID, an underscore, then "signature-" with a UTC
                // timestamp and ".png". The GUID keeps names unique even when two signatures share
                // the same timestamp.
                imageUpload = new FormImageUpload
                {
                    PartialFileName = ("signature-" + DateTime.UtcNow.ToString("yyyyMMddThhmmss") + ".png"),
                    MobileGuid = System.Guid.NewGuid().ToString(),
                };
                var fileName = imageUpload.MobileGuid + "_" + imageUpload.PartialFileName;
                imageUpload.FileName = fileName;

                var path = PathUtility.CopyFile(signaturePath, DocumentPaths.LocalFormDatabasePath, fileName);
                // No size limits are passed, so the signature bitmap is decoded at full size and
                // stretched over the widget by the stamp annotation.
                PrepareImageAnnotation(path, formElement);
                FillFieldValue(CurrentSelectedPDFObject, new ActualFieldValue { SignatureFile = fileName }, formElement, true, true);

            }
            else
            {
                // An empty path clears the field: the value becomes an empty signature file, and
                // SetImageToUpload receives null.
                FillFieldValue(CurrentSelectedPDFObject, new ActualFieldValue { SignatureFile = Empty }, formElement, true, true);
            }

            SetImageToUpload(CurrentSelectedPDFObject, imageUpload);
        }

        //
        // Summary:
        //     Ads a image reference to the currently selected field
        //     param name="imagePath" Path to where the selected image is stored on the mobile device
        public void AddImage(string imagePath)
        {
            // Same flow as AddSignature, with an "image-" file name prefix. The difference is that
            // the picture is fitted to the widget size before it is inserted.
            var formElement = FindField(CurrentSelectedPDFObject);

            if (CurrentSelectedPDFObject.IsFilled())
            {
                //remove the previous one
                var imggPath = CurrentSelectedPDFObject.FieldValue;
                var absoluteFilePath = PathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, imggPath);
                SavingPictureManager.SafelyRemoveImageFile(absoluteFilePath);
            }

            FormImageUpload imageUpload = null;
            //Apply Real inspection Value
            if (!imagePath.IsEmpty())
            {
                imageUpload = new FormImageUpload
                {
                    PartialFileName = ("image-" + DateTime.UtcNow.ToString("yyyyMMddThhmmss") + ".png"),
                    MobileGuid = System.Guid.NewGuid().ToString(),
                };
                var fileName = imageUpload.MobileGuid + "_" + imageUpload.PartialFileName;

                var path = PathUtility.CopyFile(imagePath, DocumentPaths.LocalFormDatabasePath, fileName);
                imageUpload.FileName = fileName;

                //Resize iamge to be suitable for form entry
                var annotationWidth = Math.Abs((int)Math.Round(formElement.Annotation.BoundingBox.Width()));
                var annotationHeight = Math.Abs((int)Math.Round(formElement.Annotation.BoundingBox.Height()));

                // Passing the widget size makes PrepareImageAnnotation pad small images and
                // downsample large ones.
                PrepareImageAnnotation(path, formElement, annotationWidth, annotationHeight);
                FillFieldValue(CurrentSelectedPDFObject, new ActualFieldValue { ImageFile = fileName }, formElement, true, true);

            }
            else
            {
                FillFieldValue(CurrentSelectedPDFObject, new ActualFieldValue { ImageFile = Empty }, formElement, true, true);
            }

            SetImageToUpload(CurrentSelectedPDFObject, imageUpload);
        }

        //
        // Summary:
        //     Resizes and prepare an image to fit into a pdf field
        //     param name="path" Path to the image
        //     param name="field" PSPDF field
        //     param name="maxWidth" The max allowed width for the image
        //     param name="maxHeight" The max allowed height for the image
        public void PrepareImageAnnotation(string path, FormElement field, int? maxWidth = null, int? maxHeight = null)
        {
            // Three paths lead to the bitmap that gets inserted. With both limits given, an image
            // smaller than the limits on both axes is centred on white, and any other image is
            // decoded with sampling to the limits. With either limit missing, the file is decoded
            // as is.
            Bitmap bitMap = null;

            if (maxWidth.HasValue && maxHeight.HasValue)
            {
                var currentDimensions = BitmapUtility.GetImageDimension(path);
                var currentImageWidth = currentDimensions[0];
                var currentImageHeight = currentDimensions[1];

                // Both dimensions must be strictly smaller. An image that exceeds the box on even
                // one axis is sampled down instead of padded.
                if (currentImageWidth < maxWidth.Value && currentImageHeight < maxHeight.Value)
                {
                    using (var options = new BitmapFactory.Options())
                    {
                        var preBitmap = BitmapFactory.DecodeFile(path, options);

                        // The padding is split evenly on each side. For example, a 100x40 image in
                        // a 300x120 box gets 100 pixels left and right and 40 pixels top and
                        // bottom. An odd difference loses one pixel to the integer cast.
                        bitMap = BitmapUtility.CreateBackgroundImageWithOffset(
                        preBitmap,
                        (int)((maxWidth.Value - currentImageWidth) / 2.0f),
                        (int)((maxWidth.Value - currentImageWidth) / 2.0f),
                        (int)((maxHeight.Value - currentImageHeight) / 2.0f),
                        (int)((maxHeight.Value - currentImageHeight) / 2.0f),
                        Activity.GetColor(Resource.Color.standardWhite));

                    }
                }
                else
                {
                    bitMap = BitmapUtility.DecodeSampledBitmapFromPath(path, maxWidth.Value, maxHeight.Value);
                }

            }
            else
            {
                using (var options = new BitmapFactory.Options())
                {
                    bitMap = BitmapFactory.DecodeFile(path, options);
                }
            }

            InsertImageAnnotation(bitMap, field);
        }

        //
        // Summary:
        //     Resizes and prepare an image to fit into a pdf field
        //     param name="image" The image Bitmap
        //     param name="field" PSPDF field
        //     param name="maxWidth" The max allowed width for the image
        //     param name="maxHeight" The max allowed height for the image
        public void PrepareImageAnnotation(Bitmap image, FormElement field, int? maxWidth = null, int? maxHeight = null)
        {
            // Bitmap version of the path-based overload. It only pads images smaller than the box
            // and does not downsample larger ones, which are inserted at their own size.
            if (maxWidth.HasValue && maxHeight.HasValue)
            {
                // Add padding for average max signing size
                if (image.Width < maxWidth.Value && image.Height < maxHeight.Value)
                {
                    image = BitmapUtility.CreateBackgroundImageWithOffset(
                        image,
                        (int)((maxWidth.Value - image.Width) / 2.0f),
                        (int)((maxWidth.Value - image.Width) / 2.0f),
                        (int)((maxHeight.Value - image.Height) / 2.0f),
                        (int)((maxHeight.Value - image.Height) / 2.0f),
                        Activity.GetColor(Resource.Color.standardWhite));
                }
            }

            InsertImageAnnotation(image, field);
        }

        //
        // Summary:
        //     Insert image into pdf annotation
        //     param name="image" The image Bitmap
        //     param name="formElement" PSPDF field
        private void InsertImageAnnotation(Bitmap image, FormElement formElement)
        {
            // Push-button widgets display the bitmap directly as their appearance. No stamp
            // annotation is created for them.
            if (formElement.Type == FormType.Pushbutton)
            {
                formElement.JavaCast<PushButtonFormElement>().Bitmap = image;
                return;
            }
            else
            {
                PSPDFKit.Annotations.Annotation imageAnnotation;
                // A stamp added earlier for this element name is removed first, so repeated
                // inserts leave only one image on the page.
                OverlayCustomAnnotation.TryGetValue(formElement.Name, out imageAnnotation);

                if (imageAnnotation != null)
                {
                    Document.AnnotationProvider.RemoveAnnotationFromPage(imageAnnotation);
                }

                // The new stamp covers exactly the widget's bounding box on the widget's page, so
                // the image sits over the field.
                imageAnnotation = new PSPDFKit.Annotations.StampAnnotation(
                    formElement.Annotation.PageIndex,
                    new RectF(formElement.Annotation.BoundingBox.Left,
                    formElement.Annotation.BoundingBox.Top,
                    formElement.Annotation.BoundingBox.Right,
                    formElement.Annotation.BoundingBox.Bottom), image);

                if (!IsEditingAllowed)
                {
                    // When editing is off, the stamp is flagged read-only so that it cannot be
                    // moved or deleted in the viewer.
                    imageAnnotation.Flags = EnumSet.Of(AnnotationFlags.Readonly);
                }

                Document.AnnotationProvider.AddAnnotationToPage(imageAnnotation);

                // Recorded under the element name so the next insert or a delete can find and
                // remove it.
                OverlayCustomAnnotation[formElement.Name] = imageAnnotation;
            }

        }

        public string GetDateFormatOfDateField(TextFormElement formElementtxt)
        {
            // Falls back to the standard form date format when the widget has no format action or
            // its script has no quoted text.
            var dateFormat = Constants.StandardFormDateFormat;
            var additionalActions = ((FormElement)formElementtxt).Annotation.AdditionalActions;

            PSPDFKit.Annotations.Actions.Action formatAction = null;
            if (additionalActions != null && additionalActions.TryGetValue(AnnotationTriggerEvent.FieldFormat, out formatAction))
            {
                // Matching right-to-left returns the last quoted string in the script. In a script
                // such as AFDate_FormatEx("mm/dd/yyyy"), the group captures mm/dd/yyyy, which is
                // then sanitised.
                var dateregex = new Regex("\"(.*?)\"", RegexOptions.RightToLeft);
                var dateFormatMatch = dateregex.Match(formatAction?.JavaCast<JavaScriptAction>()?.Script);

                if (dateFormatMatch.Success)
                {
                    dateFormat = FormUtilities.SanitizeDateFormat(dateFormatMatch.Groups[1].Value);
                }
            }

            return dateFormat;
        }

        //
        // Summary:
        //     Setup all text fields Calculate and validation actions
        public void SetupTextFields()
        {
            // Only numeric, non-read-only model entries are considered, and of those only widgets
            // that are plain text with the normal input format.
            var textFields = FormDetail.GetAllPdfObject(true).Where(o => o.IsNumeric() && !o.ReadOnly);
            foreach (var pdfObj in textFields)
            {
                var formElementtxt = FindField(pdfObj);
                if (formElementtxt.Type == FormType.Text && formElementtxt.JavaCast<TextFormElement>().InputFormat == TextInputFormat.Normal)
                {
                    if (pdfObj.MappedData?.FieldType == "Number")
                    {
                        // Attaches a keystroke script on FormChanged that restricts input to a
                        // number with two decimals. The Number and Currency scripts differ only in
                        // their second argument.
                        formElementtxt.Annotation.SetAdditionalAction(AnnotationTriggerEvent.FormChanged, new JavaScriptAction("AFNumber_Keystroke(2, 1, 0, 0, '', false);"));
                    }
                    else if (pdfObj.MappedData?.FieldType == "Currency")
                    {
                        formElementtxt.Annotation.SetAdditionalAction(AnnotationTriggerEvent.FormChanged, new JavaScriptAction("AFNumber_Keystroke(2, 0, 0, 0, '', false);"));
                    }

                    // Tells the fragment the widget changed so that it picks up the new action.
                    // This runs even when neither mapped type matched.
                    Fragment.NotifyAnnotationHasChanged(formElementtxt.Annotation);
                }

            }
        }

        //
        // Summary:
        //     Creates the custom annotation model for the pdf object
        //     param name="PDFObject" The PdfObject
        //     param name="page" The Page the field is located
        //     param name="isSelected" Indicates whether the field is selected
        //     param name="FormElement" The pdf form field
        //     param name="FieldStyle" the fields style data
        //    returns:
        //     Returns the annotation model for the specified pdfObject
        public AnnotationModel CreateAnnotationModel(PDFObject pdfObject, int page, bool isSelected, FormElement element, FieldStyle style)
        {
            // Starts from the widget's bounding box, page and full name, with drawing enabled. The
            // branches below only override colours, text, border and visibility.
            var model = new AnnotationModel
            {
                RectF = element.Annotation.BoundingBox,
                PDFObjectType = pdfObject.FieldType,
                AnnotationPage = page,
                FieldFullName = element.FullyQualifiedName,
                ToDraw = true
            };

            if (pdfObject.FieldType == "Signature")
            {
                // A filled signature draws no highlight, so its stamped image is not covered.
                if (pdfObject.IsFilled())
                {
                    model.ToDraw = false;
                }
                else
                {
                    if (style == FieldStyle.NoEdit)
                    {
                        model.FillColor = Activity.GetColor(Resource.Color.orangeSemiTransAnnot);
                    }
                    else if (style == FieldStyle.ConditionerField)
                    {
                        model.FillColor = Activity.GetColor(Resource.Color.yellowBorderAnnot);
                    }
                    else
                    {
                        model.FillColor = Activity.GetColor(Resource.Color.orangeButton);
                    }

                    // The button caption marks required signature fields with the required-sign
                    // string.
                    model.TextButton =  pdfObject.Required ? FormsStrings.SignReq : FormsStrings.Sign;
                }

            }
            else if (pdfObject.FieldType == "ImageFile")
            {
                if (pdfObject.IsFilled())
                {
                    // A filled image field, like a filled signature, draws no highlight over its
                    // image.
                    model.ToDraw = false;
                }
                else if (pdfObject.ReadOnly)
                {
                    // A read-only empty image field gets a placeholder image stamped into the
                    // widget instead of an insert button, and its caption is emptied.
                    var formElement = FindField(pdfObject);

                    //Resize placeholder image to be suitable for form entry
                    var annotationWidth = Math.Abs((int)Math.Round(formElement.Annotation.BoundingBox.Width()));
                    var annotationHeight = Math.Abs((int)Math.Round(formElement.Annotation.BoundingBox.Height()));
                    PrepareImageAnnotation(BitmapUtility.GetBitmapFromVectorDrawable(Context, Resource.Drawable.ic_field_placeholder_svg),
                        formElement, annotationWidth, annotationHeight);
                    model.TextButton = Empty;
                }
                else
                {
                    if (style == FieldStyle.NoEdit)
                    {
                        model.FillColor = pdfObject.Required ?
                            Activity.GetColor(Resource.Color.blueSemiTransAnnot) : Activity.GetColor(Resource.Color.grayButtonSemiTransAnnot);
                    }
                    else if (style == FieldStyle.ConditionerField)
                    {
                        model.FillColor = Activity.GetColor(Resource.Color.yellowBorderAnnot);
                    }
                    else if (style == FieldStyle.Completed)
                    {
                        model.FillColor = Android.Graphics.Color.Transparent;
                    }
                    else
                    {
                        model.FillColor = pdfObject.Required ?
                            Activity.GetColor(Resource.Color.primaryPdfColor) : Activity.GetColor(Resource.Color.grayButton);
                    }

                    // Editable empty image fields show an insert button. Its colour depends on the
                    // style and on whether the field is required, and the completed style makes it
                    // transparent.
                    model.TextButton = pdfObject.Required ? FormsStrings.InsertReq : FormsStrings.Insert;
                }
            }
            else
            {
                // All other field types get a border in the style colour, 4dp thick when selected
                // and 2dp otherwise. The fill is set only when the field is selected or NoEdit.
                model.BorderColor = GetBorderColor(style);
                model.BorderSize = isSelected ? Activity.DipsToPixels(4) : Activity.DipsToPixels(2);

                if (isSelected)
                {
                    model.FillColor = GetFillColor(style);
                }

                if (style == FieldStyle.NoEdit)
                {
                    model.FillColor = GetFillColor(style);
                    // NoEdit fields always show their fill and a dashed border, whether or not
                    // they are selected.
                    model.IsDashedBorder = true;
                }
            }

            if (isSelected || style == FieldStyle.NoEdit)
            {
                if (pdfObject.FieldType == "Dropdown" || pdfObject.FieldType == "Radio"
                    || pdfObject.FieldType == "Checkbox")
                {
                    // RectF.Inset adds the first argument to Left and the second to Top and
                    // subtracts them from Right and Bottom. A negative first argument therefore
                    // widens the rectangle by one padding on each side.
                    model.RectF.Inset(-AnnotationPadding, AnnotationPadding);
                }
            }

            if (pdfObject.FieldType == "Dropdown")
            {
                //This going to remove the shadow on drodown field annotation
                if (isSelected)
                {
                    // For drop-downs the widget's own fill is changed to match the highlight when
                    // selected or NoEdit, and made transparent otherwise. The fragment is then
                    // notified so the widget redraws.
                    element.Annotation.FillColor = (int)GetFillColor(style);
                }
                else if (style == FieldStyle.NoEdit)
                {
                    element.Annotation.FillColor = (int)GetFillColor(style);
                }
                else
                {
                    element.Annotation.FillColor = (int)Android.Graphics.Color.Transparent;
                }

                Fragment.NotifyAnnotationHasChanged(element.Annotation);
            }

            // Text and image widgets always have their own fill made transparent, leaving the
            // custom highlight as the only visible background.
            if (pdfObject.FieldType == "Text")
            {
                //This going to remove the shadow on text field annotation
                element.Annotation.FillColor = (int)Android.Graphics.Color.Transparent;
                Fragment.NotifyAnnotationHasChanged(element.Annotation);
            }
            if (pdfObject.FieldType == "ImageFile")
            {
                //This going to remove the shadow on image field annotation
                element.Annotation.FillColor = (int)Android.Graphics.Color.Transparent;
                Fragment.NotifyAnnotationHasChanged(element.Annotation);
            }

            return model;
        }

        //
        // Summary:
        //     Opens the listing selector for all pdfObject that is a combobox or listbox
        //     param name="PDFObject" The pdf object
        public void OpenItemSelector(PDFObject pdfObject)
        {
            // Same editability gate as tap handling. When it fails, the method returns silently
            // without opening a selector.
            if (!IsEditingAllowed || !pdfObject.IsEditable(TechRoles, FormDetail.Status, false)) return;
            // Any active fragment editing mode is left before the selector activity opens. The
            // object is then recorded as the current selection, so that the result handler knows
            // which field to fill.
            ClearSelectedPdfField();

            CurrentSelectedPDFObject = pdfObject;
            // Auto-fill options take precedence over the field's option list. Both go through the
            // same selector under request code LOOKUP_DATA_SELECTION, which the result handler matches.
            if (!pdfObject.AutoFillOptions.IsEnumerableNullOrEmpty())
            {
                var listBoxSelectorWithSearchIntent = new Intent(Context, typeof(ListSelectorWithSearch));
                listBoxSelectorWithSearchIntent.PutExtra(ListSelectorWithSearch.TITLE_SCREEN_SELECTION, pdfObject.DisplayName);
                listBoxSelectorWithSearchIntent.PutExtra(ListSelectorWithSearch.LOOKUP_DATA, JsonConvert.SerializeObject(pdfObject.AutoFillOptions));

                Activity.StartActivityForResult(listBoxSelectorWithSearchIntent, BaseFormEditor.LOOKUP_DATA_SELECTION);

            }
            else if (!pdfObject.OptionList.IsEnumerableNullOrEmpty())
            {
                // Options are sent as (Name, Description) pairs serialised to JSON. The same
                // LOOKUP_DATA extra carries the serialised auto-fill options in the branch above.
                var list = pdfObject.OptionList.Select(x => new ValueTuple<string, string>(x.Name, x.Description)).ToList();
                var listBoxSelectorWithSearchIntent = new Intent(Context, typeof(ListSelectorWithSearch));
                listBoxSelectorWithSearchIntent.PutExtra(ListSelectorWithSearch.TITLE_SCREEN_SELECTION, pdfObject.DisplayName);
                listBoxSelectorWithSearchIntent.PutExtra(ListSelectorWithSearch.LOOKUP_DATA, JsonConvert.SerializeObject(list));

                Activity.StartActivityForResult(listBoxSelectorWithSearchIntent, BaseFormEditor.LOOKUP_DATA_SELECTION);

            }
            else
            {
                // With neither list available, a long toast naming the field is shown on the UI
                // thread instead of opening a selector.
                Activity.EnsureRunOnUiThread(() => Toast.MakeText(Activity, string.Format(FormsStrings.OpionsNotAvailableFor, pdfObject.GetDisplayName()), ToastLength.Long).Show());
            }

           
        }

        /// <summary>
        /// Builds a drop-down icon overlay that opens the item selector when tapped. The icon is a
        /// square pinned to the top-right corner of the widget.
        /// </summary>
        public OverlayViewModel CreateOverlayViewModel(PDFObject pdfObject, int page, FormElement element)
        {
            var imageView = new ImageView(Context);
            imageView.SetImageResource(Resource.Drawable.ic_dropdown_list_svg);

            imageView.AddClickHandler(() => OpenItemSelector(pdfObject));

            var height = Math.Abs(element.Annotation.BoundingBox.Height());
            var width = Math.Abs(element.Annotation.BoundingBox.Width());

            // The side is the smallest of width, height and the two maximums. For example, a
            // 200-wide, 30-high field with 40 by 40 maximums gets a 30-unit square.
            var adjustedHeight = Math.Min(width < OverlayViewModel.MaxDropDownButtonWidthDPs() ? width : OverlayViewModel.MaxDropDownButtonWidthDPs(),
               height < OverlayViewModel.MaxDropDownButtonHeightDPs() ? height : OverlayViewModel.MaxDropDownButtonHeightDPs());

            var rect = new RectF();
            rect.Top = element.Annotation.BoundingBox.Top;
            // Left is the widget's right edge minus the side. Bottom is Top minus the side, so the
            // square extends from the widget's top edge by one side length.
            rect.Left = element.Annotation.BoundingBox.Right - adjustedHeight;
            rect.Right = element.Annotation.BoundingBox.Right;
            rect.Bottom = rect.Top - adjustedHeight;

            // Scaling sizing mode makes the overlay follow page zoom, as its rectangle is given in
            // page coordinates.
            imageView.LayoutParameters = new OverlayLayoutParams(rect, OverlayLayoutParams.SizingMode.Scaling);
            return new OverlayViewModel(Context, page, true, imageView);
        }

        //
        // Summary:
        //     Creates the custom annotation for the pdf object at the specified page
        //     param name="PDFObject" The pdf object
        //     param name="int" The Page
        //     param name="bool" Indicates whether the field is selected
        public override void CreateAnnotationForField(PDFObject pdfObject, int page, bool isSelected)
        {
            // The style depends on the current roles and the form status. It is computed again on
            // every call, so changing either requires a redraw to show.
            var style = pdfObject.GetFieldStyle(TechRoles, FormDetail.Status);

            var element = FindField(pdfObject);
            var model = CreateAnnotationModel(pdfObject, page, isSelected, element, style);
            // Appended to the provider list. ShowCustomAnnotions clears that list first, so
            // calling this outside a rebuild adds a second model for the same field.
            AnnotationDrawableProvider.CustomAnnotationList.Add(model);

            // Only text fields marked as drop-downs get the extra button overlay. Combo and list
            // widgets do not.
            if (pdfObject.IsDropDownOnTextField())
            {
                var viewModel = CreateOverlayViewModel(pdfObject, page, element);
                OverlayViewProvider.CustomOverlayViewList.Add(viewModel);
            }
        }

        //
        // Summary:
        //     Updates the field annotation on the Pdf viewer
        //     param name="PDFObject" The pdf object
        public void UpdateAnnotation(PDFObject pdfObject, bool isSelected, bool notify = true)
        {
            // Convenience overload that takes the page from the widget's own annotation.
            var field = FindField(pdfObject);
            UpdateAnnotation(pdfObject, field, field.Annotation.PageIndex, isSelected, notify);
        }

        //
        // Summary:
        //     Creates the custom annotation for the pdf object at the specified page
        //     param name="PDFObject" The pdf object
        //     param name="PSPDFKit.Forms.FormElement" The form element on the pdf
        //     param name="int" The Page
        //     param name="bool" Indicates whether the field is selected
        //     param name="bool" Indicates whether the plugin should call NotifyDrawablesChanged
        public void UpdateAnnotation(PDFObject pdfObject, FormElement formElement, int page, bool isSelected, bool notify = true)
        {
            var style = pdfObject.GetFieldStyle(TechRoles, FormDetail.Status);

            // Nothing is patched before the list has been built once. Otherwise, the model whose
            // FieldFullName equals the widget's name is replaced.
            if (AnnotationDrawableProvider.CustomAnnotationList.Count() > 0)
            {
                var index = AnnotationDrawableProvider.CustomAnnotationList.FindIndex(annot
                    => annot.FieldFullName == (formElement.FullyQualifiedName ?? ""));

                // The model is built even when no entry matches. The widget fill changes inside
                // CreateAnnotationModel still apply, but nothing is added to the list.
                AnnotationModel model = CreateAnnotationModel(pdfObject, page, isSelected, formElement, style);

                if (index >= 0)
                {
                    AnnotationDrawableProvider.CustomAnnotationList[index] = model;
                }

                if (notify)
                {
                    // Only the field's page is redrawn. Callers that batch several updates can
                    // pass notify false and refresh later.
                    AnnotationDrawableProvider.NotifyDrawablesChanged(page);
                }

            }

        }

        //
        // Summary:
        //     Shows the custom annotations. Must be invoked after DocumentLoaded().
        //     By invoking this function
        //     1. UpdatedAnnotations(mode) to remove all obsolete annotations
        //     2. Create and apply new annotation objects and the relevant styles
        //     3. Notify the UI to refresh (updateAnnotations(mode))

        public void ShowCustomAnnotions(bool updateCurrentPage = false)
        {
            if (updateCurrentPage)
            {
                // Rebuilds all highlights but asks only the current page to redraw. The -1 below
                // requests a redraw of every page.
                ShowCustomAnnotions(ViewMode, Fragment.PageIndex);
            }
            else
            {
                ShowCustomAnnotions(ViewMode, -1);
            }
        }

        //
        // Summary:
        //     Shows the custom annotations. Must be invoked after DocumentLoaded().
        //     By invoking this function
        //     1. UpdatedAnnotations(mode) to remove all obsolete annotations
        //     2. Create and apply new annotation objects and the relevant styles
        //     3. Notify the UI to refresh (updateAnnotations(mode))
        //     param name="Mode" The mode type
        //     param name="int" The specific page to update. Some modes do not require updating all pages
        public void ShowCustomAnnotions(Common.Constants.ViewMode mode, int page)
        {
            lock (_locker)
            {
                // Both lists are cleared and refilled under the lock, so a concurrent caller never
                // sees a half-built list.
                AnnotationDrawableProvider.CustomAnnotationList.Clear();
                OverlayViewProvider.CustomOverlayViewList.Clear();

                // With borders and outlines turned off, the lists stay empty and the notification
                // below removes every highlight.
                if (ShowBordersAndOutLines)
                {
                    // Each section of FormDetail.Data is passed to CreateAnnotationForField as a
                    // page number, by its index. Section n is therefore drawn as page n.
                    foreach (var (section, sectionIndex) in FormDetail.Data.WithIndex())
                    {
                        var allFieldOfSection = section.PdfObjList;

                        // Sign mode keeps only signature fields and Required mode only required
                        // fields. Any other mode draws every field of the section.
                        if (mode == Common.Constants.ViewMode.Sign)
                            allFieldOfSection = allFieldOfSection.Where(i => i.FieldType == "Signature").ToList();

                        if (mode == Common.Constants.ViewMode.Required)
                            allFieldOfSection = allFieldOfSection.Where(i => i.Required).ToList();

                        foreach (var pageFieldObj in allFieldOfSection)
                        {
                            // A field counts as selected when its name equals the selected
                            // object's name. All widgets of a radio or check-box group are
                            // therefore highlighted together.
                            CreateAnnotationForField(pageFieldObj, sectionIndex, pageFieldObj.GetPdfFieldName() == CurrentSelectedPDFObject?.GetPdfFieldName());
                        }
                    }
                }

                if (page == -1)
                {
                    AnnotationDrawableProvider.NotifyDrawablesChanged();
                    OverlayViewProvider.NotifyOverlayViewsChanged();
                }
                else 
                {
                    AnnotationDrawableProvider.NotifyDrawablesChanged(page);
                    OverlayViewProvider.NotifyOverlayViewsChanged(page);
                }
            }
        }

        //
        // Summary:
        //     Fills the field value as textValue
        public override void SetText(PDFObject pDFObject, string textValue)
        {
            var formEle = FindField(pDFObject);

            // A missing widget is ignored. Null text is written as an empty string, and the widget
            // is cast to a text element whatever its type.
            if (formEle != null) formEle.JavaCast<TextFormElement>().SetText(textValue ?? Empty);
        }

        //
        // Summary:
        //     Adds values to the field value
        public void FillDropDown(PDFObject pdfObject, string textValue, int index)
        {
            var formEle = FindField(pdfObject);
            if (formEle != null)
            {
                if (formEle.Type == FormType.Text)
                {
                    if (textValue.IsEmpty())
                    {
                        textValue = Empty;
                    }

                    var str = formEle.JavaCast<TextFormElement>();

                    // Text widgets accumulate choices: the new value is appended after a space and
                    // the result trimmed. For example, "Red" then "Blue" gives "Red Blue", and an
                    // empty field plus "Blue" gives "Blue".
                    str.SetText((str.Text + " " + textValue).Trim());
                }
                else if (formEle.Type == FormType.Combobox || formEle.Type == FormType.Listbox)
                {
                    // Combo and list widgets instead select the option at the given index,
                    // replacing any earlier selection.
                    SetSelectedOptionIndex(formEle, pdfObject, index);
                }
            }
        }

        //
        // Summary:
        //     Sets the editable list options to be available for a combobox/listbox field
        public override void SetFormElementOptions(PDFObject pDFObject, List<string> options)
        {
            var formEle = FindField(pDFObject);
            if (formEle != null && options != null)
            {
                if (formEle.Type == FormType.Combobox)
                {
                    var comboEle = formEle.JavaCast<ComboBoxFormElement>();

                    var list = new List<FormOption>();

                    // Each string is used as both the option label and its value.
                    foreach (string value in options)
                    {
                        list.Add(new FormOption(value, value));
                    }

                    comboEle.Options = list.ToArray();
                    // The widget must be told it changed so the new option list is picked up when
                    // it is next shown.
                    Fragment.NotifyAnnotationHasChanged(comboEle.Annotation);
                }
                else if (formEle.Type == FormType.Listbox)
                {
                    var listEle = formEle.JavaCast<ListBoxFormElement>();

                    var list = new List<FormOption>();

                    foreach (string value in options)
                    {
                        list.Add(new FormOption(value, value));
                    }

                    listEle.Options = list.ToArray();
                    Fragment.NotifyAnnotationHasChanged(listEle.Annotation);
                }
            }
        }

        //
        // Summary:
        //     Copies the list options gotten from ListSelector Page into the selected pdf listBox or Combobox
        public void SetSelectedOptionIndex(FormElement elem, PDFObject pdfObject, int index)
        {
            if (elem != null)
            {
                if (elem.Type == FormType.Listbox)
                {
                    var s = elem.JavaCast<ListBoxFormElement>();
                    // A negative index clears the selection. Any other index becomes the single
                    // selected option, so a multi-select list box ends up with one choice.
                    s.SelectedIndexes = index < 0 ? new List<Java.Lang.Integer>() : new List<Java.Lang.Integer> { Java.Lang.Integer.ValueOf(index) };

                }
                else if (elem.Type == FormType.Combobox)
                {
                    var c = elem.JavaCast<ComboBoxFormElement>();
                    c.SelectedIndexes = index < 0 ? new List<Java.Lang.Integer>() : new List<Java.Lang.Integer> { Java.Lang.Integer.ValueOf(index) };
                }
            }
        }

        //
        // Summary:
        //     Sets the selected index for the clicked list box click next to field in PDF viewer
        //     param name="PDFObject" Pdf field object
        //     param name="int" Index of the Item option from the list
        public override void SetSelectedOptionIndex(PDFObject pdfObject, int index)
        {
            var formEle = FindField(pdfObject);
            SetSelectedOptionIndex(formEle, pdfObject, index);
        }

        public override void SetCheckBoxSelection(PDFObject pDFObject, bool isCheked)
        {
            var formEle = FindField(pDFObject);

            if (formEle != null)
            {
                var c = formEle.JavaCast<CheckBoxFormElement>();

                if (isCheked)
                {
                    // Selects or deselects the one widget FindField resolves. For multi-widget
                    // check boxes, that is the widget at the object's position.
                    c.Select();
                }
                else
                {
                    c.Deselect();
                }
            }
        }

        public override void SetRadioSelection(PDFObject pDFObject, bool isCheked)
        {
            var formEle = FindField(pDFObject);

            if (formEle != null)
            {
                // The cast assumes a radio widget. FindField picks the one whose export value
                // matches the object.
                var c = formEle.JavaCast<RadioButtonFormElement>();

                if (isCheked)
                {
                    c.Select();
                }
                else
                {
                    c.Deselect();
                }
            }
        }

        //
        // Summary:
        //     retrieves the image file for this pdfobject and load into pdf viewer
        public override async void SetImageFile(PDFObject pDFObject, string filename)
        {
            // The widget size is read before awaiting the file, so the image is fitted to the
            // field's current bounds.
            var formEle = FindField(pDFObject);

            if (formEle != null)
            {
                //Resize iamge to be suitable for form entry
                var annotationWidth = Math.Abs((int)Math.Round(formEle.Annotation.BoundingBox.Width()));
                var annotationHeight = Math.Abs((int)Math.Round(formEle.Annotation.BoundingBox.Height()));

                // Execution resumes after the lookup. The resolved file, or a placeholder when no
                // usable path comes back, is then stamped into the field.
                var path = await GetOrDownloadImage(filename, pDFObject.IsImageFromCoreApp);

                if (path != null && PathUtility.FileExists(path))
                {
                    PrepareImageAnnotation(path, formEle, annotationWidth, annotationHeight);
                }
                else
                {
                    PrepareImageAnnotation(BitmapUtility.GetBitmapFromVectorDrawable(Context, Resource.Drawable.ic_field_placeholder_svg),
                        formEle, annotationWidth, annotationHeight);
                }
            }
        }

        public override void DeleteImageFile(PDFObject pDFObject)
        {
            var formEle = FindField(pDFObject);
            if (formEle != null)
            {
                if (formEle.Type == FormType.Pushbutton)
                {
                    // Push buttons that show a bitmap get a fresh 1x1 bitmap in place of the
                    // image. Those without a bitmap are left unchanged.
                    var pushButtonFormElement = formEle.JavaCast<PushButtonFormElement>();
                    if (pushButtonFormElement.Bitmap != null)
                    {
                        pushButtonFormElement.Bitmap = EmptyBitmap;
                    }
                }
                else
                {
                    PSPDFKit.Annotations.Annotation imageAnnotation;
                    OverlayCustomAnnotation.TryGetValue(formEle.Name, out imageAnnotation);

                    if (imageAnnotation != null)
                    {
                        // The stamp is removed from the page and its entry set to null.
                        // InsertImageAnnotation's null check then skips the removal step for this
                        // name.
                        Document.AnnotationProvider.RemoveAnnotationFromPage(imageAnnotation);
                        OverlayCustomAnnotation[formEle.Name] = null;
                    }
                }
            }
        }

        public override bool ContainsFormCalculateAnnotationActions(List<PDFObject> pdfObjects)
        {
            // Returns true at the first object whose widget has a FormCalculate action. Missing
            // widgets or actions are skipped, so an empty list returns false.
            foreach (var pdfEntry in pdfObjects)
            {
                var formElement = FindField(pdfEntry);
                var additionalActions = formElement?.Annotation?.AdditionalActions;
                if (additionalActions != null && additionalActions.ContainsKey(AnnotationTriggerEvent.FormCalculate))
                {
                    return true;
                }
            }

            return false;
        }

        public void Destroy()
        {
            // Removes the same listener instance and drawable provider that InitPdf registered,
            // then clears the library's caches for this context.
            Fragment.RemoveDocumentListener(PdfWrapperListeners);
            Fragment.RemoveOnFormElementClickedListener(PdfWrapperListeners);
            Fragment.RemoveOnFormElementSelectedListener(PdfWrapperListeners);
            Fragment.RemoveOnFormElementUpdatedListener(PdfWrapperListeners);
            Fragment.RemoveOnFormElementEditingModeChangeListener(PdfWrapperListeners);
            Fragment.RemoveDocumentScrollListener(PdfWrapperListeners);
            Fragment.RemoveDrawableProvider(AnnotationDrawableProvider);
            PSPDFKit.PSPDFKitGlobal.ClearCaches(Context, true);
        }
    }
}
