/*
 * CurrentPDFObject is the shared cursor. Every move rebuilds the field list from the current form
 * data and stores its pick there. Until SetFormData is called the list is empty and every move
 * gives null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Moves the selection through the fields the user may fill, page by page in tab order, one
    /// stop per field; the ends wrap around.
    /// </summary>
    public class FormNavigationToolbarManager
    {
        private readonly PDFBase pdfBase;
        private CommonFormManagerFormData formData;

        public FormNavigationToolbarManager(PDFBase pdfBase) => this.pdfBase = pdfBase;

        public PDFObject CurrentPDFObject { get; set; }

        public void SetFormData(CommonFormManagerFormData formData) => this.formData = formData;

        /// <summary>
        /// Pages keep their order and are sorted by TabOrder only within themselves. When a field
        /// name repeats, its first occurrence is its only stop.
        /// </summary>
        private List<PDFObject> Fields => formData == null
            ? new List<PDFObject>()
            : formData.Data.SelectMany(p => p.PdfObjList.OrderBy(o => o.TabOrder))
                .Where(o => o.IsEditable(pdfBase.TechRoles, formData.Status))
                .GroupBy(o => o.FieldName)
                .Select(g => g.First())
                .ToList();

        public PDFObject MoveToFirstEmptyField()
        {
            var fields = Fields;
            return CurrentPDFObject = fields.FirstOrDefault(o => !formData.IsFieldFilled(o.FieldName)) ?? fields.FirstOrDefault();
        }

        public PDFObject MoveToNextField() => Move(1);

        public PDFObject MoveToPreviousField() => Move(-1);

        private PDFObject Move(int step)
        {
            var fields = Fields;
            if (fields.Count == 0)
                return CurrentPDFObject = null;
            var index = fields.FindIndex(o => o.FieldName == CurrentPDFObject?.FieldName);
            // When there is no current field, or it is no longer in the list, a forward move
            // starts at the first field and a backward move at the last.
            if (index < 0)
                return CurrentPDFObject = step > 0 ? fields.First() : fields.Last();
            // Adding Count keeps the value non-negative before the modulo. With 5 fields, stepping
            // back from index 0 gives (0 - 1 + 5) % 5 = 4, the last field.
            return CurrentPDFObject = fields[(index + step + fields.Count) % fields.Count];
        }
    }
}
