/*
 * Formats a TimeSpan as whole hours plus the minutes component, each followed by a caller-supplied
 * singular or plural label.
 */
using System;

namespace Mobile.Core.Utilities.Extensions
{
    public static class TimeSpanExtensions
    {
        public class TimeLabels
        {
            public string Hr { get; set; }
            public string Hrs { get; set; }
            public string Min { get; set; }
            public string Mins { get; set; }
        }

        public static string ToHrsAndMins(this TimeSpan timeSpan, TimeLabels timeLabels)
        {
            // TotalHours folds days into hours and Floor drops the fraction, so 1 day 2 h 30 min
            // gives 26 hours and 30 minutes; Max keeps the hour count from going below zero.
            var hrs = Math.Max(Math.Floor(timeSpan.TotalHours), 0);
            var mins = timeSpan.Minutes;

            var hoursString = hrs == 1 ? timeLabels.Hr : timeLabels.Hrs;
            var minString = mins == 1 ? timeLabels.Min : timeLabels.Mins;
            return $"{hrs} {hoursString}, {mins} {minString}";
        }
    }
}
