/*
 * A single Java-bridged object receives the PDF viewer's document, page, scroll, annotation and
 * form callbacks. It turns them into calls on PdfWrapperService and on the BaseFormEditor
 * activity. A form element click checks editability and records CurrentSelectedPDFObject. Later
 * update and editing-exit events read that selection to decide how values are stored. Each form
 * element update is converted by type into an ActualFieldValue and passed to FillFieldValue. Zoom
 * and scroll events clear the service's ShouldZoomToCurrentElement flag and reset the zoom. Most
 * annotation and save callbacks are empty or return fixed answers.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using PSPDFKit.Annotations;
using PSPDFKit.Document;
using PSPDFKit.Forms;
using PSPDFKit.Listeners.Scrolling;
using PSPDFKit.UI.SpecialMode.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;
using PSPDFKit.Profiling;
using PSPDFKit.UI.Outline;
using PSPDFKit.UI.Search;
using TinyIoC;

namespace Mobile.Core.Forms.Droid
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets one instance be registered with the Java side as every
    /// listener type it implements.
    /// </summary>
    public class PdfWrapperListeners : Java.Lang.Object, PSPDFKit.Listeners.IDocumentListener, PSPDFKit.Listeners.IOnDocumentLongPressListener, IDocumentScrollListener, PSPDFKit.Annotations.IAnnotationProvider.IOnAnnotationUpdatedListener, PSPDFKit.UI.SpecialMode.Manager.IAnnotationManager.IOnAnnotationSelectedListener,
        PSPDFKit.UI.SpecialMode.Manager.IFormManager.IOnFormElementClickedListener,
        PSPDFKit.UI.SpecialMode.Manager.IFormManager.IOnFormElementSelectedListener,
        PSPDFKit.UI.SpecialMode.Manager.IFormManager.IOnFormElementUpdatedListener,
        PSPDFKit.UI.SpecialMode.Manager.IFormManager.IOnFormElementEditingModeChangeListener
    {
        private PdfWrapperService PdfWrapperService;
        /// <summary>
        /// Captured once from the service at construction, so later changes to the service's
        /// Activity are not seen here.
        /// </summary>
        public BaseFormEditor Activity;

        public PdfWrapperListeners(PdfWrapperService pdfWrapperService)
        {
            PdfWrapperService = pdfWrapperService;
            Activity = pdfWrapperService.Activity;
        }
        public void OnDocumentLoaded(IPdfDocument document)
        {
            // The document is stored before DocumentLoaded runs, so that handler can already use
            // it.
            PdfWrapperService.Document = document;
            PdfWrapperService.DocumentLoaded();
        }

        public void OnDocumentLoadFailed(Java.Lang.Throwable exception)
        {
        }

        /// <summary>
        /// Returning true lets every save proceed.
        /// </summary>
        public bool OnDocumentSave(IPdfDocument document, DocumentSaveOptions saveOptions)
        {
            return true;
        }

        public void OnDocumentSaved(IPdfDocument document)
        {
        }

        public void OnDocumentSaveFailed(IPdfDocument document, Java.Lang.Throwable exception)
        {
        }

        public void OnDocumentSaveCancelled(IPdfDocument document)
        {
        }

        public bool OnDocumentClick()
        {
            return false;
        }

        /// <summary>
        /// A page tap closes an open side panel and collapses the bottom bar when its translate
        /// factor is above zero. Returning false leaves the tap for the viewer to handle as usual.
        /// </summary>
        public bool OnPageClick(IPdfDocument document, int pageIndex, MotionEvent @event, PointF pagePosition, Annotation clickedAnnotation)
        {
            if (Activity.SidePanelContent.Visibility == ViewStates.Visible)
            {
                Activity.HandleSlideMenu(Activity.SidePanelContent);
            }

            if (Activity.TraslateFactorBottomMenu > 0)
            {
                Activity.ToggleClearFieldsButtonsBarClick();
            }

            return false;
        }

        public void OnPageChanged(IPdfDocument document, int pageIndex)
        {
        }

        public void OnDocumentZoomed(IPdfDocument document, int pageIndex, float scaleFactor)
        {
            // The new scale goes to the service first, then the one-shot zoom reset is checked.
            PdfWrapperService?.OnZoomChanged(scaleFactor);
            ShouldResetZoom();
        }

        public void OnPageUpdated(IPdfDocument document, int pageIndex)
        {
        }

        public bool OnDocumentLongPress(IPdfDocument document, int pageIndex, MotionEvent @event, PointF pagePosition, Annotation longPressedAnnotation)
        {
            return false;
        }

        public void OnAnnotationCreated(Annotation p0)
        {
        }

        public void OnAnnotationRemoved(Annotation p0)
        {
        }

        public void OnAnnotationUpdated(Annotation p0)
        {
        }

        public void OnAnnotationZOrderChanged(int p0, IList<Annotation> p1, IList<Annotation> p2)
        {
        }

        public void OnAnnotationSelected(Annotation p0, bool p1)
        {
        }

        /// <summary>
        /// Returning true permits every annotation selection.
        /// </summary>
        public bool OnPrepareAnnotationSelection(PSPDFKit.UI.SpecialMode.Controller.IAnnotationSelectionController p0, Annotation p1, bool p2)
        {
            return true;
        }

        /// <summary>
        /// Returning true consumes the click, which is how an object that is not editable for the
        /// current roles and form status is blocked. A null pdfObject skips that check. The click
        /// then proceeds with a null selection.
        /// </summary>
        public bool OnFormElementClicked(FormElement p0)
        {
            var pdfObject = PdfWrapperService.GetPDFObjectFromFormElement(p0);

            if (pdfObject != null)
            {
                if (!pdfObject.IsEditable(PdfWrapperService.TechRoles, PdfWrapperService.FormDetail.Status))
                {
                    return true;
                }
            }

            // Set before handling because OnFormElementUpdated and OnExitFormElementEditingMode
            // read this selection later.
            PdfWrapperService.CurrentSelectedPDFObject = pdfObject;

            var resultHandleSelection = PdfWrapperService.HandleSelectedOrClickedAction(pdfObject, p0, false);

            return resultHandleSelection; // false to continue showing the form
        }

        public void OnFormElementSelected(FormElement p0)
        {
        }

        public void OnFormElementUpdated(FormElement p0)
        {
            // Value changes are dropped entirely while editing is not allowed.
            if (!PdfWrapperService.IsEditingAllowed)
            {
                return;
            }

            var pdfObject = PdfWrapperService.GetPDFObjectFromFormElement(p0);
            if (pdfObject == null)
            {
                return;
            }
            // Selection is decided by comparing PDF field names. With no current selection, the
            // right side is null, so the result is false unless the field name is null too.
            var isFieldSelected = pdfObject.GetPdfFieldName() == PdfWrapperService?.CurrentSelectedPDFObject?.GetPdfFieldName();

            if (p0.Type == PSPDFKit.Forms.FormType.Text)
            {
                var textElement = p0.JavaCast<TextFormElement>();
                PdfWrapperService.FillFieldValue(pdfObject, new ActualFieldValue()
                {
                    Text = textElement.Text
                }, textElement, isFieldSelected); //Text fields are never Checkable
            }

            if (p0.Type == PSPDFKit.Forms.FormType.Combobox)
            {
                var comboElement = p0.JavaCast<ComboBoxFormElement>();
                var list = new List<OptionList>();
                // Each selected index picks the option at the same position in
                // pdfObject.OptionList, so indexes [0, 2] yield OptionList[0] and OptionList[2].
                // Both lists must use the same ordering, and an index past the end throws.
                foreach (var item in comboElement.SelectedIndexes)
                {
                    var options = pdfObject.OptionList[(int)item];
                    list.Add(options);
                }
                PdfWrapperService.FillFieldValue(pdfObject, new ActualFieldValue()
                {
                    SelectedOptions = list,
                }, comboElement, isFieldSelected); //Combobox is not checkable
            }

            if (p0.Type == PSPDFKit.Forms.FormType.Listbox)
            {
                var listElement = p0.JavaCast<ListBoxFormElement>();
                var list = new List<OptionList>();
                foreach (var item in listElement.SelectedIndexes)
                {
                    var options = pdfObject.OptionList[(int)item];
                    list.Add(options);
                }
                PdfWrapperService.FillFieldValue(pdfObject, new ActualFieldValue()
                {
                    SelectedOptions = list,
                }, listElement, isFieldSelected); //ListBox is not checkable
            }

            if (p0.Type == PSPDFKit.Forms.FormType.Radiobutton)
            {
                var radioButtonElement = p0.JavaCast<RadioButtonFormElement>();

                // FIX PDFNET-2221
                var hasToNotifyRadiogroup = radioButtonElement.RadioGroup.Count > 1 ? HasToNotifyRadiogroup(radioButtonElement) : true;

                PdfWrapperService.FillFieldValue(pdfObject, new ActualFieldValue()
                {
                    Checked = radioButtonElement.IsSelected
                }, radioButtonElement, isFieldSelected, hasToNotifyRadiogroup);
            }

            if (p0.Type == PSPDFKit.Forms.FormType.Checkbox)
            {
                var checkBoxElement = p0.JavaCast<CheckBoxFormElement>();

                // FIX PDFNET-2221
                var hasToNotifyRadiogroup = checkBoxElement.FormField.FormElements.Count > 1 ? HasToNotifyCheckgroup(checkBoxElement) : true;

                PdfWrapperService.FillFieldValue(pdfObject, new ActualFieldValue()
                {
                    Checked = checkBoxElement.IsSelected
                }, checkBoxElement, isFieldSelected, hasToNotifyRadiogroup);
            }
        }

        public void OnChangeFormElementEditingMode(PSPDFKit.UI.SpecialMode.Controller.IFormEditingController p0)
        {
        }

        public void OnEnterFormElementEditingMode(PSPDFKit.UI.SpecialMode.Controller.IFormEditingController p0)
        {
        }

        public void OnExitFormElementEditingMode(PSPDFKit.UI.SpecialMode.Controller.IFormEditingController p0)
        {
            // Runs only when the editing that just ended belonged to a selected object whose
            // FieldType is "Text".
            if (PdfWrapperService.CurrentSelectedPDFObject != null && PdfWrapperService.CurrentSelectedPDFObject.FieldType == "Text")
            {
                var fieldToNotify = PdfWrapperService.FindField(PdfWrapperService.CurrentSelectedPDFObject);
                if (fieldToNotify.Type == PSPDFKit.Forms.FormType.Text)
                {
                    var textElement = fieldToNotify.JavaCast<TextFormElement>();

                    // For a numeric field with a trailing dot and no formatted contents, the dot
                    // is stripped, so "12. " becomes "12". The write is queued on a background
                    // task.
                    if (textElement.Text.Trim().EndsWith(".", StringComparison.InvariantCultureIgnoreCase) && PdfWrapperService.CurrentSelectedPDFObject.IsNumeric() && textElement.FormattedContents.IsEmpty())
                    {
                        var trimmedText = textElement.Text.Trim();
                        var modText = trimmedText.Remove(trimmedText.Length - 1);
                        _ = System.Threading.Tasks.Task.Run(async () => await UpdateTextFieldValue(PdfWrapperService.CurrentSelectedPDFObject, modText, fieldToNotify));
                    }
                    else if (!textElement.FormattedContents.IsEmpty()) // Its a numeric value or a currency
                    {
                        // Formatted contents ending in "%" while the raw text does not are
                        // skipped. Otherwise, non-currency values are written straight into
                        // FormDetail as the formatted text, without going through FillFieldValue.
                        if (!(textElement.FormattedContents.EndsWith("%") && !textElement.Text.EndsWith("%"))) //PDFNET-2110 Hack: Jump % values to avoid change user lecture of the values.
                        {
                            if (!PdfWrapperService.CurrentSelectedPDFObject.IsCurrency())
                            {
                                PdfWrapperService.FormDetail.UpdateActualFieldValue(PdfWrapperService.CurrentSelectedPDFObject.FieldId, new ActualFieldValue()
                                {
                                    Text = textElement.FormattedContents
                                });
                            }
                        }
                    }
                }
            }
        }

        public async System.Threading.Tasks.Task UpdateTextFieldValue(PDFObject pdfObj, string text, PSPDFKit.Forms.FormElement formElement)
        {
            // The method runs under Task.Run, off the UI thread. After the 100 ms pause it
            // marshals back before touching the form, and passes true as the selected flag.
            await System.Threading.Tasks.Task.Delay(100);

            Activity.RunOnUiThread(() =>
            {
                PdfWrapperService.FillFieldValue(pdfObj, new ActualFieldValue()
                {
                    Text = text
                }, formElement, true); //Text fields are never Checkable
            });
        }



        public void OnDocumentScrolled(int currX, int currY, int maxX, int maxY, int extendX, int extendY)
        {
            ShouldResetZoom();
        }

        public void OnScrollStateChanged(ScrollState currX)
        {
            ShouldResetZoom();
        }

        /// <summary>
        /// The flag is cleared before ResetZoom, so repeated zoom and scroll events reset the zoom
        /// only once per time the flag is set.
        /// </summary>
        private void ShouldResetZoom()
        {
            if (PdfWrapperService.ShouldZoomToCurrentElement)
            {
                PdfWrapperService.ShouldZoomToCurrentElement = false;

                PdfWrapperService?.ResetZoom();
            }
        }

        /// <summary>
        /// An element is clickable only when editing is allowed, it maps to a PDF object, and that
        /// object is editable for the current roles and form status.
        /// </summary>
        public bool IsFormElementClickable(FormElement formElement)
        {
            var pdfObject = PdfWrapperService.GetPDFObjectFromFormElement(formElement);
            return PdfWrapperService.IsEditingAllowed && pdfObject != null && pdfObject.IsEditable(PdfWrapperService.TechRoles, PdfWrapperService.FormDetail.Status);
        }

        /// <summary>
        /// Selection uses the same condition as IsFormElementClickable.
        /// </summary>
        public bool OnPrepareFormElementSelection(FormElement formElement)
        {
            var pdfObject = PdfWrapperService.GetPDFObjectFromFormElement(formElement);
            return PdfWrapperService.IsEditingAllowed && pdfObject != null && pdfObject.IsEditable(PdfWrapperService.TechRoles, PdfWrapperService.FormDetail.Status);
        }


        private bool HasToNotifyRadiogroup(RadioButtonFormElement formElement)
        {
            try
            {
                // The text after the last '.' is read as the element's index. For example, "grp.2"
                // in a group of 3 is last and returns true, while "grp.0" returns false. A
                // non-numeric suffix throws, and the catch returns true.
                var name = formElement.Name.Split('.').Last();
                var isLastOne = int.Parse(name) == formElement.RadioGroup.Count - 1;
                return isLastOne;
            }
            catch (System.Exception ex)
            {
                //Its not a grouped element.
                return true;
            }
        }

        private bool HasToNotifyCheckgroup(PSPDFKit.Forms.CheckBoxFormElement formElement)
        {
            try
            {
                var name = formElement.Name.Split('.').Last();
                // Same suffix rule as HasToNotifyRadiogroup, counted against the checkbox field's
                // elements.
                var isLastOne = int.Parse(name) == formElement.FormField.FormElements.Count - 1;
                return isLastOne;
            }
            catch (System.Exception ex)
            {
                //Its not a grouped element.
                return true;
            }
        }
    }
}
