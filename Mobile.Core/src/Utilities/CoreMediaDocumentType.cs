/*
 * Media document kinds; Undefined is zero, followed by broad categories and specific formats.
 */
namespace Mobile.Core.Utilities
{
    public enum CoreMediaDocumentType
    {
        Undefined = 0,
        Pdf = 1,
        Image = 2,
        Video = 3,
        Text = 4,
        Audio = 5,
        Jpeg = 6,
        Png = 7,
        Heic = 8
    }
}
