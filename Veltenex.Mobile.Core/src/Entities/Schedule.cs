/*
 * One scheduled visit with start time, duration and employee, formatted for display in local time.
 */
using System.Globalization;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Extensions;

namespace Veltenex.Mobile.Core.Entities;

public class Schedule
{
    [JsonProperty("scheduleDate")]
    public DateTime ScheduleDate { get; set; }

    public Guid Id { get; set; }
    public DateTime StartTime { get; set; }

    [JsonProperty("empId")]
    public string EmployeeId { get; set; }

    public double Duration { get; set; }

    /// <summary>
    /// ToLocalTime leaves a Local value unchanged and treats an Unspecified one as UTC.
    /// </summary>
    public string GetFormattedStartTime()
    {
        var startTime = StartTime;
        startTime = startTime.ToLocalTime();

        return startTime.ToString(Constants.TimeFormatAmPm, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A Duration of zero passes a null end time; e.g. 1.5 gives an end 90 minutes after the local
    /// start.
    /// </summary>
    public string GetDuration()
    {
        var startTime = StartTime.ToLocalTime();
        DateTime? endTime = Duration == 0
            ? null
            : startTime + TimeSpan.FromHours(Duration);

        return startTime.GetDurationAmPmFormat(endTime);
    }

    private string GetFormattedDateTime()
    {
        var startTime = StartTime;
        startTime = startTime.ToLocalTime();
        var dateTime = $"{startTime.ToString(Constants.DateFormatShort, CultureInfo.InvariantCulture)} {GetFormattedStartTime()}";

        return dateTime;
    }

    /// <summary>
    /// Finds the first employee whose EmpId equals EmployeeId; with no match the name is empty,
    /// giving '&lt;date&gt; &lt;time&gt; • '. If Name is empty, First and Last are joined by a
    /// space.
    /// </summary>
    public string GetAsString(List<Employee> employees)
    {
        var employee = employees.FirstOrDefault(e => e.EmpId == EmployeeId);
        var employeeName = string.Empty;
        if (employee != null)
        {
            employeeName = employee.Name;
            if (employeeName.IsEmpty())
            {
                employeeName = $"{employee.First} {employee.Last}";
            }
        }

        return $"{GetFormattedDateTime()} • {employeeName}";
    }
}
