namespace Mobile.Core.Common.Droid.Views
{
    /// <summary>
    /// Page ids of the three calendar month pages; GridCalendarView keeps Current in the middle.
    /// </summary>
    public enum MonthOrdering
    {
        Previous = 0,
        Current = 1,
        Next = 2
    }
}
