/*
 * Date and time helpers for display, range tests, week, month and day boundaries, and differences
 * in seconds or days. The week and day boundary methods convert to local time, take that calendar
 * day and return its local midnight as UTC; the month methods instead return local-kind values.
 */
using System;
using System.Globalization;

namespace System;

public static class DateTimeExtensions
{
    /// <summary>
    /// Checks hour and minute only, so 00:00:45 also counts as midnight.
    /// </summary>
    public static bool IsMidnight(this DateTime date)
    {
        if (date.Minute == 0 && date.Hour == 0)
            return true;

        return false;
    }
    /// <summary>
    /// Shows local date and time with the culture's short patterns, dropping the date when it falls
    /// on today's local date.
    /// </summary>
    public static string ToDateTimeString(this DateTime date)
    {
        var dateLocal = date.ToLocalTime();
        var dateString = dateLocal.ToString("d");
        var timeString = dateLocal.ToString("t");

        if(dateLocal.Date != DateTime.Now.Date)
            return $"{dateString}-{timeString}";

        return timeString;
    }

    public static string ToDateString(this DateTime date)
    {
        return $"{date.ToString("MMMM")} {date.Day}, {date.Year}";
    }

    /// <summary>
    /// Both bounds are inclusive, and a missing bound leaves that side open; with neither bound the
    /// result is false.
    /// </summary>
    public static bool Between(this DateTime date, DateTime? start, DateTime? end)
    {
        if (start.HasValue && end.HasValue)
            return date >= start.Value && date <= end.Value;

        if (start.HasValue)
            return date >= start;

        if (end.HasValue)
            return date <= end;

        return false;
    }

    public static bool Between(this DateTime? date, DateTime? start, DateTime? end)
    {
        if (!date.HasValue)
            return false;
        return date.Value.Between(start, end);
    }

    public static string GetMonthName(this DateTime dateTime, CultureInfo cultureInfo = null)
    {
        return dateTime.ToString("MMMM", cultureInfo);
    }

    /// <summary>
    /// Steps back to the culture's first day of week; the +7 wraps negative gaps, e.g. a Sunday
    /// with Monday first gives 0 - 1 = -1, then 6 days back.
    /// </summary>
    public static DateTime StartOfWeek(this DateTime dateTime, CultureInfo culture)
    {
        var sunday = culture.DateTimeFormat.FirstDayOfWeek;
        var difference = ((int)dateTime.DayOfWeek - (int)sunday);

        if (difference < 0)
            difference += 7;

        return dateTime.AddDays(-1 * difference).StartOfDayUtc();
    }

    public static DateTime StartOfWeek(this DateTime dateTime, DayOfWeek startDay)
    {
        var difference = ((int)dateTime.DayOfWeek - (int)startDay);

        if (difference < 0)
            difference += 7;

        return dateTime.AddDays(-1 * difference).StartOfDayUtc();
    }

    /// <summary>
    /// Last tick before the next week starts, one tick under seven days after StartOfWeek.
    /// </summary>
    public static DateTime EndOfWeek(this DateTime dateTime, CultureInfo culture)
    {
        var endOfWeek = dateTime.StartOfWeek(culture);

        endOfWeek = endOfWeek.AddDays(7);

        return endOfWeek.AddTicks(-1);
    }

    public static DateTime StartOfMonth(this DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, DateTimeKind.Local);
    }

    /// <summary>
    /// Last tick of the month in local kind: the next month's first moment minus one tick.
    /// </summary>
    public static DateTime EndOfMonth(this DateTime dateTime)
    {
        var endOfMonth = dateTime.StartOfMonth();

        endOfMonth = endOfMonth.AddMonths(1);

        return endOfMonth.AddTicks(-1);
    }

    /// <summary>
    /// ToLocalTime treats an Unspecified kind as UTC, so the value's kind must match what it holds.
    /// </summary>
    public static DateTime StartOfDayUtc(this DateTime dateTime)
    {
        var date = dateTime.ToLocalTime().Date;

        return date.ToUniversalTime();
    }

    public static DateTime EndOfDayUtc(this DateTime dateTime)
    {
        var date = dateTime.ToLocalTime().Date;
        date = date.AddDays(1);
        date = date.AddTicks(-1);

        return date.ToUniversalTime();
    }

    /// <summary>
    /// Only the seconds component is removed; milliseconds and finer ticks remain.
    /// </summary>
    public static DateTime StripSeconds(this DateTime dateTime)
    {
        return dateTime.AddSeconds(-dateTime.Second);
    }

    public static double GetSecondsFromUtcNow(this DateTime dateTime)
    {
        return (DateTime.UtcNow - dateTime).TotalSeconds;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch for this value, truncated by the long cast.
    /// </summary>
    public static long GetNowUtcSeconds(this DateTime dateTime)
    {
        return (long)dateTime
              .ToUniversalTime()
              .Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))
              .TotalSeconds;
    }

    /// <summary>
    /// Counts UTC calendar days from this value to today; a later date gives a negative count.
    /// </summary>
    public static int DaysAgo(this DateTime dateTime)
    {
        var today = DateTime.UtcNow.Date;
        var day = dateTime.ToUniversalTime().Date;
        var difference = today.Subtract(day);

        return difference.Days;
    }

    public static double GetSecondsFromDateTime(this DateTime dateTime, DateTime dateTime2)
    {
        return (dateTime - dateTime2).TotalSeconds;
    }

    public static bool IsBefore(this DateTime dateTime1, DateTime dateTime2) => dateTime1.CompareTo(dateTime2) < 0;
    public static bool IsAfter(this DateTime dateTime1, DateTime dateTime2) => dateTime1.CompareTo(dateTime2) > 0;
}
