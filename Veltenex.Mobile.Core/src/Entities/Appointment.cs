// Stored appointment. Its time comes from its one schedule, so a reschedule that replaces the schedule moves it; an unscheduled appointment has no start time.
using System.Globalization;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Entities;

public class Appointment : VeltenexBusinessEntityBase
{
    public string Status { get; set; }
    public string Note { get; set; }
    public string ActivityCode { get; set; }
    public string ActivityDesc { get; set; }
    public string Contact { get; set; }
    public string Phone { get; set; }

    [TextBlob(nameof(AddressBlobbed))]
    public Address Address { get; set; }
    public string AddressBlobbed { get; set; }

    [TextBlob(nameof(ScheduleBlobbed))]
    public Schedule Schedule { get; set; }
    public string ScheduleBlobbed { get; set; }

    // EmpIds of the attendees.
    [TextBlob(nameof(AttendeesBlobbed))]
    public List<string> Attendees { get; set; }
    public string AttendeesBlobbed { get; set; }

    [Ignore, JsonIgnore]
    public DateTime? StartTime => Schedule?.StartTime;

    [Ignore, JsonIgnore]
    public DateTime? EndTime => StartTime?.AddHours(Schedule.Duration);

    // For example "09:00 AM - 10:30 AM"; empty when unscheduled.
    public string GetIntervalTime()
    {
        return Schedule?.GetDuration() ?? string.Empty;
    }

    // For example "09:00 AM - 10:30 AM • Jan 02, 2024"; empty when unscheduled.
    public string GetIntervalDateAndTime()
    {
        if (StartTime is not { } startTime)
        {
            return string.Empty;
        }

        var date = startTime.ToLocalTime().ToString(Constants.DateFormatShort, CultureInfo.InvariantCulture);
        return $"{GetIntervalTime()} • {date}";
    }
}
