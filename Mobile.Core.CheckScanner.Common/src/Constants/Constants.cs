/*
 * File names of the stored front and back check photos.
 */
namespace Mobile.Core.CheckScanner.Common.Constants
{
    public static class Constants
    {
        public const string CHECK_FRONT_FILENAME = "checkFront.jpg";
        public const string CHECK_BACK_FILENAME = "checkBack.jpg";
    }
}
