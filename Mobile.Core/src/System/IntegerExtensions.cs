using System;

namespace System;

public static class IntegerExtensions
{
    /// <summary>
    /// Null gives default(DateTime); otherwise the value is a seconds offset from the current UTC
    /// time.
    /// </summary>
    public static DateTime ToDateTime(this long? seconds)
    {
        if (!seconds.HasValue)
            return new DateTime();

        var date = DateTime.UtcNow;
        return date.AddSeconds(seconds.Value);
    }
}
