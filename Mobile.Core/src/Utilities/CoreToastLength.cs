/*
 * Toast display length: Short, with value zero, or Long, with value one.
 */
namespace Mobile.Core.Utilities
{
    public enum CoreToastLength
    {
        Short = 0,
        Long = 1
    }
}
