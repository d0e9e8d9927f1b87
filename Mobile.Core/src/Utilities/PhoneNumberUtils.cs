/*
 * Parses, validates and formats phone numbers with the libphonenumber port, using a region code
 * such as "US" to read numbers written without a country prefix. Parse failures never escape the
 * validation and formatting methods: validation returns false and the formatters return the input
 * unchanged. The last two methods convert between region codes and country calling codes.
 */
using System;
using PhoneNumbers;

namespace Mobile.Core.Utilities
{
    public static class PhoneNumberUtils
    {
        public static bool ValidatePhoneNumber(string telephoneNumber, string countryCode)
        {
            bool ok = false;
            if (!telephoneNumber.IsEmpty())
            {
                PhoneNumberUtil util = PhoneNumberUtil.GetInstance();

                try
                {
                    var phoneNumber = util.Parse(telephoneNumber, countryCode);
                    ok = util.IsValidNumber(phoneNumber);
                }
                catch (NumberParseException)
                {
                    ok = false;
                }
            }
            return ok;
        }

        public static string FormatePhoneNumberForDisplay(string telephoneNumber, string countryCode)
        {
            var phoneNumberText = telephoneNumber;

            if (!telephoneNumber.IsEmpty())
            {
                PhoneNumberUtil util = PhoneNumberUtil.GetInstance();

                try
                {
                    var phoneNumber = util.Parse(telephoneNumber, countryCode);
                    // Numbers valid for the given region get national format; others keep the
                    // layout they were typed in.
                    phoneNumberText = util.IsValidNumberForRegion(phoneNumber, countryCode) ? util.Format(phoneNumber, PhoneNumberFormat.NATIONAL) : util.FormatInOriginalFormat(phoneNumber, countryCode);
                }
                catch (NumberParseException)
                {
                    phoneNumberText = telephoneNumber;
                }
            }

            return phoneNumberText;
        }

        public static string FormatePhoneNumberForDial(string telephoneNumber, string countryCode = null)
        {
            var phoneNumberText = telephoneNumber;

            if (!telephoneNumber.IsEmpty())
            {
                if (!countryCode.IsEmpty())
                {
                    PhoneNumberUtil util = PhoneNumberUtil.GetInstance();

                    try
                    {
                        var phoneNumber = util.Parse(telephoneNumber, countryCode);
                        // E.164 is a plus sign, the country code and the national digits, with no
                        // spaces.
                        phoneNumberText = util.Format(phoneNumber, PhoneNumberFormat.E164);
                    }
                    catch (NumberParseException)
                    {
                        phoneNumberText = telephoneNumber;
                    }
                }
                else
                {
                    // Without a region, all non-digits are stripped, the plus sign included: "+47
                    // 123-45" gives "4712345".
                    phoneNumberText = System.Text.RegularExpressions.Regex.Replace(telephoneNumber, "[^0-9]", "");
                }
            }

            return phoneNumberText;
        }

        public static string GetPhoneNumberForDial(string countryCodeExt, string contactMobile, string contactPhone)
        {
            // countryCodeExt is joined directly to the number with no separator, e.g. "+47" and
            // "123" give "+47123".
            var contactMobileWithPlus = !string.IsNullOrEmpty(contactMobile) ? countryCodeExt + contactMobile : string.Empty;
            var contactPhoneWithPlus = !string.IsNullOrEmpty(contactPhone) ? countryCodeExt + contactPhone : string.Empty;

            // The landline wins over the mobile; a whitespace-only landline counts as missing, so
            // the mobile is used.
            if (!string.IsNullOrWhiteSpace(contactPhone))
            {
                return contactPhoneWithPlus;
            }
            else
            {
                return contactMobileWithPlus;
            }
        }

        public static string GetCountryCode(string twoLetterISORegionName)
        {
            // Returns the calling code as text, e.g. "US" gives "1".
            var countryCode = PhoneNumberUtil.GetInstance().GetCountryCodeForRegion(twoLetterISORegionName);
            return countryCode.ToString();
        }

        public static string GetRegionCodeFromCountryCode(string countryCode)
        {
            // Drops the first character whenever a plus sign appears anywhere, so "+1" becomes "1"
            // and maps to "US"; int.Parse throws on anything non-numeric.
            if (countryCode.Contains("+"))
            {
                countryCode = countryCode.Remove(0, 1);
            }

            return PhoneNumberUtil.GetInstance().GetRegionCodeForCountryCode(int.Parse(countryCode));
        }
    }
}
