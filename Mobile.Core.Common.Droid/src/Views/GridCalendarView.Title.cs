namespace Mobile.Core.Common.Droid.Views
{
    public partial class GridCalendarView
    {
        /// <summary>
        /// Shows the month and year of CurrentDate in the view's culture, e.g. "March 2024".
        /// </summary>
        private void UpdateDisplayedMonthTitle()
        {
            MonthNameTV.Text = TextInfo.ToTitleCase(CurrentDate.ToString("MMMM yyyy", CultureInfo));
        }
    }
}
