using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// One page of a form template with the fields on it.
    /// </summary>
    public class PDF
    {
        public List<PDFObject> PdfObjList { get; set; } = new List<PDFObject>();
    }
}
