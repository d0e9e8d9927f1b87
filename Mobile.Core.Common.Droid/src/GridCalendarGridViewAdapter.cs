using System;
using System.Collections.Generic;
using Mobile.Core.Utilities.Calendar;

namespace Mobile.Core.Common.Droid
{
    public partial class GridCalendarGridViewAdapter
    {
        /// <summary>
        /// Lays the month of date out on the Sunday-first grid: the first day goes in the column of
        /// its weekday, the previous month fills the cells before it and the next month those after.
        /// </summary>
        public void SetData(DateTime date, Dictionary<string, Dictionary<string, List<CalendarAppointment>>> dataMap, bool notify)
        {
            CurrentDate = date.Date;
            PreviousMonth = CurrentDate.AddMonths(-1);
            NextMonth = CurrentDate.AddMonths(1);
            AppointmentMap = dataMap;

            StartingPosition = (int)new DateTime(CurrentDate.Year, CurrentDate.Month, StartingDate).DayOfWeek;
            EndingDate = DateTime.DaysInMonth(CurrentDate.Year, CurrentDate.Month);
            EndingPosition = StartingPosition + EndingDate;
            PrevMonthEndingDate = DateTime.DaysInMonth(PreviousMonth.Year, PreviousMonth.Month);

            if (notify)
                NotifyDataSetChanged();
        }
    }
}
