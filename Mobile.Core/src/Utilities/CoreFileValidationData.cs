namespace Mobile.Core.Utilities
{
    public class CoreFileValidationData
    {
        public long FileSizeBytes { get; set; }
        public bool IsVideo { get; set; }
    }
}
