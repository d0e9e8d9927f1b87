/*
 * Plain data for one calendar entry: its date, title, kind, and a colour stored as text.
 */
using System;

namespace Mobile.Core.Utilities.Calendar
{
    public class CalendarAppointment
    {
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public CalendarAppointmentType Type { get; set; }
        public string Color { get; set; }
    }
}
