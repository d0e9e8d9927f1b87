// Stored twin of Mobile.Core.Forms.Common.PDF (one page of a form and its fields); AutoMapper maps the two by member name.
namespace Veltenex.Mobile.Core.Entities.Forms;

public class PDF
{
    public List<PDFObject> PdfObjList { get; set; } = new List<PDFObject>();
}
