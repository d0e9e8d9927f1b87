/*
 * Pairs a stored template definition with the path of its PDF file.
 */
namespace Veltenex.Mobile.Core.Managers.Form.Entities.Templates;

public class FormTemplateWrapper
{
    public string PdfFilePath { get; set; }
    public FormManagerTemplateDetail FormManagerTemplateDetail { get; set; }
}
