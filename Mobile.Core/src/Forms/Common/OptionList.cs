namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// One choice of a dropdown field: Name is the value written into the field.
    /// </summary>
    public class OptionList
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
