/*
 * Supplies the device culture and builds cultures from names for callers of ICultureInfoUtility.
 */
using Android.Content.Res;
using Mobile.Core.Utilities;
using Java.Util;

namespace Mobile.Core.Common.Droid.Utility;

public class CultureInfoUtility : ICultureInfoUtility
{
    public CultureInfoUtility()
    {
    }

    public global::System.Globalization.CultureInfo GetDeviceCultureInfo()
    {
        // Uses the UI culture, which governs resource lookup, rather than CurrentCulture, which is
        // used for formatting.
        return global::System.Globalization.CultureInfo.CurrentUICulture;
    }

    /// <summary>
    /// Returns null instead of throwing when the runtime does not recognise the name, so callers
    /// must check the result.
    /// </summary>
    public global::System.Globalization.CultureInfo BuildCultureInfo(string format)
    {
        global::System.Globalization.CultureInfo cultureInfo = null;
        try
        {
            cultureInfo = new global::System.Globalization.CultureInfo(format);
        }
        catch (global::System.Globalization.CultureNotFoundException)
        {
            // leave cultureInfo null
        }

        return cultureInfo;
    }
}
