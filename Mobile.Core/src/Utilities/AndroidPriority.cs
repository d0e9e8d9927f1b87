/*
 * Android priority levels, from Min at zero up to Max at four.
 */
namespace Mobile.Core.Utilities
{
    public enum AndroidPriority
    {
        Min = 0,
        Low = 1,
        Default = 2,
        High = 3,
        Max = 4
    }
}
