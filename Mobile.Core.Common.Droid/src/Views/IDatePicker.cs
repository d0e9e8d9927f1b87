/*
 * Contract for showing a date in a given format and for DeleteOnDatePicker.
 */
using System;

namespace Mobile.Core.Common.Droid.Views
{
    public interface IDatePicker
    {
        void UpdateDateDisplay(DateTime date, string dateFormat);
        void DeleteOnDatePicker();
    }
}
