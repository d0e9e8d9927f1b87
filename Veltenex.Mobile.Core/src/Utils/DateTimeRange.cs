/*
 * Represents one local calendar day as a pair of UTC instants, and can only be built from a
 * local-kind DateTime; Contains tests whether a value lies between the two bounds.
 */
namespace Veltenex.Mobile.Core.Utils;

public class DateTimeRange
{
    private DateTimeRange(DateTime start, DateTime end)
    {
        Start = start;
        End = end;
    }

    public DateTime Start { get; }
    public DateTime End { get; }

    public static DateTimeRange Create(DateTime dateTimeLocal)
    {
        // Utc and Unspecified kinds are rejected with ArgumentException.
        if (dateTimeLocal.Kind != DateTimeKind.Local)
        {
            throw new ArgumentException("DateTime param is not local kind", nameof(dateTimeLocal));
        }

        var start = dateTimeLocal.StartOfDayUtc();
        var end = dateTimeLocal.EndOfDayUtc();

        return new DateTimeRange(start, end);
    }

    public bool Contains(DateTime dateTime)
    {
        return dateTime.Between(Start, End);
    }

    public override string ToString()
    {
        return $"Start=[{Start}], End=[{End}]";
    }
}
