/*
 * Validates and formats phone numbers by counting the digits left after every non-digit is
 * stripped, and picks a layout from the culture's two-letter region. GetRegionCode feeds both
 * IsValidPhone and FormatPhone. FormatPhoneNumber builds on FormatPhone to produce a display
 * string and a dial string. When the region cannot be determined, the code falls back to US and
 * reports the error through the injected preference and crash-reporting services, at most once per
 * calendar day.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TinyIoC;

namespace Mobile.Core.Utilities
{
    public static class PhoneUtils
    {
        /// <summary>
        /// Empty input is valid exactly when the field is optional. Otherwise the stripped digit
        /// count must equal 10, or 11 for region IN. For example, "(555) 123-4567" strips to ten
        /// digits and passes.
        /// </summary>
        public static bool IsValidPhone(string text, CultureInfo culture, bool isRequired)
        {
            if (text.IsEmpty())
            {
                return !isRequired;
            }

            var digits = 10;
            if (GetRegionCode(culture) == "IN")
            {
                digits = 11;
            }

            return StripToDigits(text).Length == digits;
        }

        /// <summary>
        /// Returns the keys "Show" and "Dial". With number "555-123-4567" and ext "89", Show is
        /// "555-123-4567 x89" and Dial is "555-123-4567;89". When FormatPhone cannot reformat the
        /// input, number is the raw input.
        /// </summary>
        public static Dictionary<string, string> FormatPhoneNumber(string text, string ext, CultureInfo culture)
        {
            var number = FormatPhone(text, culture);
            if (!number.IsEmpty() && !ext.IsEmpty())
            {
                return new Dictionary<string, string>
                {
                    { "Show", number + " x" + ext },
                    { "Dial", number + ";" + ext },
                };
            }
            else
            {
                return new Dictionary<string, string>
                {
                    { "Show", number },
                    { "Dial", number },
                };
            }
        }

        /// <summary>
        /// Only exact digit counts are reformatted. Any other count, or empty input, returns text
        /// unchanged rather than the stripped digits.
        /// </summary>
        public static string FormatPhone(string text, CultureInfo culture)
        {
            if (!text.IsEmpty())
            {
                string digits = StripToDigits(text);

                switch (GetRegionCode(culture))
                {
                    case "AU":
                        if (digits.Length == 10)
                        {
                            // Numbers that begin with 04 split 4-3-3, so "0412345678" becomes
                            // "0412-345-678". Other ten-digit numbers split 2-4-4, so "0298765432"
                            // becomes "02-9876-5432".
                            if (digits.StartsWith("04"))
                            {
                                return $"{digits.Substring(0, 4)}-{digits.Substring(4, 3)}-{digits.Substring(7, 3)}";
                            }

                            return $"{digits.Substring(0, 2)}-{digits.Substring(2, 4)}-{digits.Substring(6, 4)}";
                        }

                        break;

                    case "IN":
                        if (digits.Length == 11)
                        {
                            // Splits 3-8, so "01112345678" becomes "011-12345678".
                            return digits.Substring(0, 3) + "-" + digits.Substring(3, 8);
                        }

                        break;

                    // All other regions, including the US fallback, use 3-3-4 for ten digits and
                    // 3-4 for seven, so "5551234" becomes "555-1234".
                    default:
                        if (digits.Length == 10)
                        {
                            return $"{digits.Substring(0, 3)}-{digits.Substring(3, 3)}-{digits.Substring(6, 4)}";
                        }

                        if (digits.Length == 7)
                        {
                            return digits.Substring(0, 3) + "-" +
                                digits.Substring(3, 4);
                        }

                        break;
                }
            }

            return text;
        }

        /// <summary>
        /// True when every character is a decimal digit, so a space or dash makes it false. Empty
        /// input follows the same isRequired rule as IsValidPhone.
        /// </summary>
        public static bool IsDigit(string text, bool isRequired)
        {
            if (!text.IsEmpty())
            {
                return text.All(char.IsDigit);
            }

            return !isRequired;
        }

        public static string StripToDigits(string text)
        {
            // Keeps only the characters char.IsDigit accepts, which include non-ASCII decimal
            // digits. For example, "+1 (555)" becomes "1555".
            return new string(text.Trim().ToCharArray().Where(c => char.IsDigit(c)).ToArray());
        }

        public static string GetRegionCode(CultureInfo culture)
        {
            var region = "US";
            try
            {
                // RegionInfo needs a specific culture name. A neutral name such as "en" throws, as
                // does a null culture, and either lands in the catch with region still "US".
                region = new RegionInfo(culture.Name).TwoLetterISORegionName.ToUpper();
            }
            catch (Exception ex)
            {
                var dictionary = new Dictionary<string, string>
                {
                    { "CultureName", culture?.Name },
                    { "NativeName", culture?.NativeName },
                    { "Language", culture?.ThreeLetterISOLanguageName }
                };

                string message = $"Phone region not found. " + string.Join(",", dictionary.Select(kv => kv.Key + "=" + kv.Value).ToArray()) + ". Defaulting to US.";
                Console.WriteLine(message);

                // The stored date throttles reporting. If a report was already recorded today or
                // later, nothing is sent. Otherwise the current time is saved first and then the
                // exception is reported. The console line is written on every failure.
                var retries = Preference.GetDateTimePreference("RegionNameErrorDate");
                if (!(retries.HasValue && retries.Value.Date >= DateTime.Now.Date))
                {
                    Preference.SaveDateTimePreference("RegionNameErrorDate", DateTime.Now);

                    RayGun.RayGunSendException(ex, message);
                }
            }

            return region;
        }

        /// <summary>
        /// Resolved from the TinyIoC container when the class's static fields initialize.
        /// IPreference must therefore be registered before PhoneUtils is first used.
        /// </summary>
        public static IPreference Preference = TinyIoCContainer.Current.Resolve<IPreference>();

        /// <summary>
        /// Resolved the same way as Preference, so IRayGun must also be registered before
        /// PhoneUtils is first used.
        /// </summary>
        public static IRayGun RayGun = TinyIoCContainer.Current.Resolve<IRayGun>();
    }
}
