using System;
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// The form editor's logic over a PDF viewer: the viewer (a subclass) draws the fields and shows
    /// the values; this base keeps the values, the user's roles, the view mode and the images that
    /// still have to be sent, and reports the progress on the required fields.
    /// </summary>
    public abstract class PDFBase
    {
        public enum FlattenType
        {
            None,
            Interactive,
            Preview,
            Complete
        }

        private readonly Dictionary<string, FormImageUpload> imagesToUpload = new Dictionary<string, FormImageUpload>();

        public event Action<FillingOutFormArgs> OnFormFillingOut;

        public event Action ViewModeChanged;

        public bool IsEditingAllowed { get; set; }

        public bool ShowBordersAndOutLines { get; set; } = true;

        public bool CanSendToCustomer { get; private set; }

        public List<string> TechRoles { get; private set; } = new List<string>();

        public Constants.ViewMode ViewMode { get; private set; }

        public List<FormImageUpload> ImageNeedToBeUploaded => imagesToUpload.Values.ToList();

        public abstract void ChangeBackground(PDFObject pdfObject, FieldStyle fieldStyle);
        public abstract void ChangeSelectionBackground(string hexColor = null);
        public abstract void SelectField(PDFObject pdfObject);
        public abstract void ZoomTo(PDFObject pdfObject);
        public abstract void CreateAnnotationForField(PDFObject pdfObject, int page, bool isSelected);
        public abstract void SetText(PDFObject pdfObject, string textValue);
        public abstract void SetFormElementOptions(PDFObject pdfObject, List<string> options);
        public abstract void SetSelectedOptionIndex(PDFObject pdfObject, int index);
        public abstract void SetCheckBoxSelection(PDFObject pdfObject, bool isChecked);
        public abstract void SetRadioSelection(PDFObject pdfObject, bool isChecked);
        public abstract void SetImageFile(PDFObject pdfObject, string filename);
        public abstract void DeleteImageFile(PDFObject pdfObject);
        public abstract bool ContainsFormCalculateAnnotationActions(List<PDFObject> pdfObjects);

        public void SetTechRoles(List<string> techRoles) => TechRoles = techRoles ?? new List<string>();

        /// <summary>
        /// Steps through all fields, required fields and signatures.
        /// </summary>
        public void ChangeViewMode()
        {
            ViewMode = ViewMode switch
            {
                Constants.ViewMode.Default => Constants.ViewMode.FieldsRequired,
                Constants.ViewMode.FieldsRequired => Constants.ViewMode.SignaturesOnly,
                _ => Constants.ViewMode.Default
            };
            ViewModeChanged?.Invoke();
        }

        /// <summary>
        /// Shows every stored value in the viewer. On a new form an empty value keeps the PDF's own.
        /// </summary>
        public void ReloadData(CommonFormManagerFormData formData, bool isNewForm = false)
        {
            CanSendToCustomer = formData.SendToCustomer;
            foreach (var pdfObject in formData.GetAllPdfObject())
            {
                if (isNewForm && !pdfObject.IsFilled())
                    continue;

                switch (pdfObject.FieldType)
                {
                    case "Text":
                        SetText(pdfObject, pdfObject.FieldValue ?? string.Empty);
                        break;
                    case "Checkbox":
                        SetCheckBoxSelection(pdfObject, pdfObject.IsChecked());
                        break;
                    case "Radio":
                        SetRadioSelection(pdfObject, pdfObject.IsChecked());
                        break;
                    case "Dropdown":
                        var options = (pdfObject.OptionList ?? new List<OptionList>()).Select(o => o.Name).ToList();
                        SetFormElementOptions(pdfObject, options);
                        SetSelectedOptionIndex(pdfObject, options.IndexOf(pdfObject.FieldValue));
                        break;
                    case "Signature":
                    case "ImageFile":
                        if (pdfObject.IsFilled())
                            SetImageFile(pdfObject, pdfObject.FieldValue);
                        else
                            DeleteImageFile(pdfObject);
                        break;
                }
            }
            TriggerOnFormFillingOut(formData);
        }

        public void UpdateActualValue(CommonFormManagerFormData formData, string fieldId, ActualFieldValue actualFieldValue, bool notify)
        {
            formData.UpdateActualFieldValue(fieldId, actualFieldValue);
            if (notify)
                TriggerOnFormFillingOut(formData);
        }

        /// <summary>
        /// Keeps the latest picked image of each field for sending; null drops the field's image.
        /// </summary>
        public void SetImageToUpload(PDFObject pdfObject, FormImageUpload imageUpload)
        {
            if (imageUpload == null)
                imagesToUpload.Remove(pdfObject.FieldId);
            else
                imagesToUpload[pdfObject.FieldId] = imageUpload;
        }

        /// <summary>
        /// The text to put in a field for a picked lookup entry: its description, else its value.
        /// </summary>
        public string GetTextFromLookupTableItem((string Text, string Value) item)
            => string.IsNullOrEmpty(item.Value) ? item.Text : item.Value;

        /// <summary>
        /// Counts the required fields the user may fill, and how many of them are filled.
        /// </summary>
        public void TriggerOnFormFillingOut(CommonFormManagerFormData formData)
        {
            var mine = formData.GetAllPdfObject()
                .Where(o => o.Required && o.IsEditable(TechRoles, formData.Status))
                .Select(o => o.FieldName)
                .Distinct()
                .ToList();
            OnFormFillingOut?.Invoke(new FillingOutFormArgs
            {
                RequiredFieldsAssignedToMeCount = mine.Count,
                RequiredFieldsAssignedToMeCompletedCount = mine.Count(formData.IsFieldFilled)
            });
        }
    }
}
