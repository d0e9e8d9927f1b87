/*
 * Dialog outcomes; Ok is an alias that equals Positive, value one.
 */
namespace Mobile.Core.Utilities
{
    public enum DialogResult
    {
        None = 0,
        Positive = 1,
        Negative = 2,
        Neutral = 3,
        Destructive = 4,
        Ok = Positive
    }
}
