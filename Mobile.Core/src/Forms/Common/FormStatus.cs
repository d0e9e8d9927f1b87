namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Status of a filled form; the server and CommonFormManagerFormData.Status carry it as an int.
    /// </summary>
    public enum FormStatus
    {
        Draft = 0,
        InProgress = 1,
        OutForSignature = 2,
        Signed = 3,
        Complete = 4,
        Canceled = 5,
        Declined = 6
    }
}
