using Android.Widget;
using Mobile.Core.Common.Droid;
using Xunit;

namespace Veltenex.Tests.DroidLib;

public class GridCalendarGridViewAdapterTests
{
    private static string DayAt(GridCalendarGridViewAdapter adapter, int position)
    {
        // The adapter fills a cell only once the grid has a height to share among its six rows.
        var grid = new GridView(Android.App.Application.Context);
        grid.Layout(0, 0, 700, 600);
        return adapter.GetView(position, null, grid).FindViewById<TextView>(Resource.Id.date).Text;
    }

    [Theory]
    [InlineData(2024, 3, 5, "29")] // Friday 1 March 2024 follows Thursday 29 February on the Sunday-first grid
    [InlineData(2026, 2, 0, null)] // Sunday 1 February 2026 opens the grid
    public void First_day_of_the_month_sits_in_the_column_of_its_weekday(int year, int month, int firstCell, string dayBefore)
    {
        var adapter = new GridCalendarGridViewAdapter(0, new System.DateTime(year, month, 14));
        var lastCell = firstCell + System.DateTime.DaysInMonth(year, month) - 1;

        Assert.Equal("01", DayAt(adapter, firstCell));
        Assert.Equal(System.DateTime.DaysInMonth(year, month).ToString(), DayAt(adapter, lastCell));
        Assert.Equal("01", DayAt(adapter, lastCell + 1));
        if (dayBefore != null)
            Assert.Equal(dayBefore, DayAt(adapter, firstCell - 1));
    }
}
