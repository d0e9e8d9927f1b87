/*
 * An item with read-only display and value strings, plus a settable text size and a separate
 * colour for each string.
 */
using Android.Graphics;
using Android.Text;

namespace Mobile.Core.Common.Droid.Views
{
    public interface IDisplayAndValue
    {
        string Display { get; }
        string Value { get; }
        float TextSize { get; set; }

        Color DisplayColor { get; set; }

        Color ValueColor { get; set; }
    }
}
