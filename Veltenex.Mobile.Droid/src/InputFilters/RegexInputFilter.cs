/*
 * Input filter that accepts an edit only when the inserted text matches a regex and drops the
 * whole insertion otherwise.
 */
using Android.Text;
using Java.Lang;
using Console = System.Console;
using String = Java.Lang.String;

namespace Veltenex.Mobile.Droid.InputFilters;

public class RegexInputFilter : Java.Lang.Object, IInputFilter
{
    string Pattern;

    public RegexInputFilter(string regexPattern)
    {
        Pattern = regexPattern;
    }

    public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart,
        int dend)
    {

        // Returning null keeps the edit as typed, while the empty result below discards it.
        if (System.Text.RegularExpressions.Regex.IsMatch(source.ToString(), Pattern))
        {
            return null;
        }

        return new String(string.Empty);
    }
}
