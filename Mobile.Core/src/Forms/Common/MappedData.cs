namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Ties a field to app data: Name is the prefill key, FieldType the data type (Number, Currency, Date).
    /// </summary>
    public class MappedData
    {
        public string Name { get; set; }
        public string FieldType { get; set; }
    }
}
