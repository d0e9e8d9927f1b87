/*
 * Keeps a form's pages and works on all their fields as one flat list from GetAllPdfObject, where
 * a null page or field list counts as empty. Values are stored as strings: "true" or "false" for
 * checkboxes and radios, comma-joined option names for selections, and text or file paths
 * otherwise.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// The form being filled: its pages (Data) with their field values. Status is a FormStatus as int.
    /// </summary>
    public class CommonFormManagerFormData
    {
        public string FormName { get; set; }
        public int Status { get; set; }
        public bool SendToCustomer { get; set; }
        public bool IsCardCaptureEnabled { get; set; }
        public List<PDF> Data { get; set; } = new List<PDF>();

        public List<PDFObject> GetAllPdfObject(bool includeReadOnly = true)
            => (Data ?? new List<PDF>()).SelectMany(p => p.PdfObjList ?? new List<PDFObject>()).Where(o => includeReadOnly || !o.ReadOnly).ToList();

        /// <summary>
        /// Matches by FieldName, so a name shared by several objects, such as a radio group, counts
        /// as filled when any one of them is filled.
        /// </summary>
        public bool IsFieldFilled(string fieldName) => GetAllPdfObject().Any(o => o.FieldName == fieldName && o.IsFilled());

        /// <summary>
        /// True while a field for the office (desk) role is still empty.
        /// </summary>
        public bool AreThereDeskFields()
            => GetAllPdfObject().Any(o => !o.ReadOnly && o.Permissions?.Any(p => p.CanEdit && p.Role == Constants.OfficeRole) == true && !IsFieldFilled(o.FieldName));

        /// <summary>
        /// Stores a value in the field; checking a radio button unchecks the others of its group.
        /// </summary>
        public void UpdateActualFieldValue(string fieldId, ActualFieldValue value)
        {
            var pdfObject = GetAllPdfObject().FirstOrDefault(o => o.FieldId == fieldId);
            if (pdfObject == null || value == null)
                return;

            // Checked takes priority, then SelectedOptions, then the first non-null of Text,
            // SignatureFile and ImageFile. For example, a null Text with SignatureFile "a.png"
            // stores "a.png".
            if (value.Checked.HasValue)
            {
                pdfObject.FieldValue = value.Checked.Value ? "true" : "false";
                // Radio buttons of a group share a FieldName; unchecking one leaves the others as
                // they are.
                if (value.Checked.Value && pdfObject.FieldType == "Radio")
                    foreach (var other in GetAllPdfObject().Where(o => o.FieldName == pdfObject.FieldName && o != pdfObject))
                        other.FieldValue = "false";
            }
            else if (value.SelectedOptions != null)
                pdfObject.FieldValue = string.Join(",", value.SelectedOptions.Select(o => o.Name));
            else
                pdfObject.FieldValue = value.Text ?? value.SignatureFile ?? value.ImageFile;
        }

        public void ClearAllFields(List<string> techRoles) => Clear(techRoles, false);

        public void ClearAllNotAutoFields(List<string> techRoles) => Clear(techRoles, true);

        private void Clear(List<string> techRoles, bool keepAutoFilled)
        {
            // Only fields editable for techRoles at the current Status are reset; when
            // keepAutoFilled is set, auto-fill fields keep their values.
            foreach (var pdfObject in GetAllPdfObject().Where(o => o.IsEditable(techRoles, Status) && !(keepAutoFilled && o.IsAutoFill())))
                pdfObject.FieldValue = pdfObject.FieldType == "Checkbox" || pdfObject.FieldType == "Radio" ? "false" : string.Empty;
        }
    }
}
