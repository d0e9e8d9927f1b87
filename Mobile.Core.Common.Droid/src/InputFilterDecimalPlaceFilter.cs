/*
 * Android input filter that limits how many characters may follow the culture's decimal separator
 * and blocks a second separator.
 */
using System;
using System.Globalization;
using Android.Text;
using Java.Lang;

namespace Mobile.Core.Common.Droid
{
    public class InputFilterDecimalPlaceFilter : Java.Lang.Object, IInputFilter
    {
        private int MaxDigits { get; set; }

        /// <summary>
        /// Uses CurrentUICulture unless the two-argument constructor supplies another culture.
        /// </summary>
        private readonly CultureInfo CurrentCulture = CultureInfo.CurrentUICulture;

        public InputFilterDecimalPlaceFilter(int maxDigits, CultureInfo currentCulture)
        {
            MaxDigits = maxDigits;
            CurrentCulture = currentCulture;
        }

        public InputFilterDecimalPlaceFilter(int maxDigits)
        {
            MaxDigits = maxDigits;
        }

        /// <summary>
        /// Returns null to accept an edit or an empty sequence to reject it. With MaxDigits 2 and
        /// dest "1.23", the index is 1 and 4 - 1 = 3 &gt; 2, so the edit is rejected.
        /// </summary>
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var culture = CurrentCulture.NumberFormat.NumberDecimalSeparator;

            var dotPos = dest.ToString().IndexOf(culture);

            if (dotPos > -1 && dend > dotPos)
            {
                if (source.ToString().Equals(culture) || (dest.Length() - dotPos) > MaxDigits)
                {
                    return new StringBuilder("");
                }
            }

            return null;
        }
    }
}
