using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// A value entered in the editor; only the member that fits the field type is set.
    /// </summary>
    public class ActualFieldValue
    {
        public string Text { get; set; }
        public bool? Checked { get; set; }
        public List<OptionList> SelectedOptions { get; set; }
        public string SignatureFile { get; set; }
        public string ImageFile { get; set; }
    }
}
