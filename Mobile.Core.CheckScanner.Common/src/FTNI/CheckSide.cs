/*
 * Which face of a check an image shows, sent as an integer.
 */
namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public enum CheckSide
    {
        Front = 0,
        Back = 1
    }
}
