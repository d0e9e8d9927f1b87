/*
 * Holds a form's data, its template and a PDF file path together in one object.
 */
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Forms
{
    public class FormWrapper
    {
        public string PdfFilePath { get; set; }
        public FormManagerFormData FormManagerFormData { get; set; }
        public FormManagerTemplate FormManagerTemplate { get; set; }
    }
}
