/*
 * Supplies CultureInfo objects: either the device's, or one built from a format string.
 */
using System.Globalization;

namespace Mobile.Core.Utilities
{
    public interface ICultureInfoUtility
    {
        CultureInfo GetDeviceCultureInfo();
        CultureInfo BuildCultureInfo(string format);
    }
}
