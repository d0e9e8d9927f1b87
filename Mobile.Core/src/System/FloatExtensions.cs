using System;

namespace System;

public static class FloatExtensions
{
    /// <summary>
    /// Rounds via decimal with ties away from zero: 7.3 to a multiple of 0.5 is 14.6, rounded to
    /// 15, giving 7.5.
    /// </summary>
    public static float CommonConvertToNearestMultiple(this float value, float multipleOf)
    {
        return (float)Math.Round((decimal)value / (decimal)multipleOf, MidpointRounding.AwayFromZero) * multipleOf;
    }
}
