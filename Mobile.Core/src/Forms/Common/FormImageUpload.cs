namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// An image or signature picked in the editor that still has to be sent; FileName is its local name.
    /// </summary>
    public class FormImageUpload
    {
        public string MobileGuid { get; set; }
        public string PartialFileName { get; set; }
        public string FileName { get; set; }
    }
}
