/*
 * String helpers for parsing numbers, validating email, phone, postal code and file name input,
 * changing case, shortening and masking text, classifying file extensions and hashing. Phone
 * checks and formatting go to PhoneUtils, and several checks use IsEmpty, so whitespace-only text
 * counts as missing.
 */
using Mobile.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace System;

public static class StringExtensions
{
    /// <summary>
    /// Parses with the current culture; null, empty or non-integer text such as "12.5" gives null
    /// rather than 0.
    /// </summary>
    public static int? ToInt(this string text)
    {
        if (int.TryParse(text, out var value))
            return value;

        return null;
    }

    /// <summary>
    /// Uses the current culture's separators, so "1,5" reads as 1.5 only where comma is the decimal
    /// separator.
    /// </summary>
    public static decimal? ToDecimal(this string text)
    {
        if (decimal.TryParse(text, out var value))
            return value;

        return null;
    }

    public static bool IsValidDecimal(this string text)
    {
        if (!decimal.TryParse(text, out var _))
            return false;
        return true;
    }

    /// <summary>
    /// Empty or whitespace-only text passes only when the field is not required.
    /// </summary>
    public static bool IsValidEmail(this string text, bool isRequired)
    {
        if (text.IsEmpty())
            return !isRequired;

        return text.IsValidEmail();
    }

    public static bool IsValidEmail(this string text)
    {
        var emailRegEx = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

        if (Regex.IsMatch(text, emailRegEx) && Regex.Replace(text, emailRegEx, string.Empty).Length == 0)
            return true;

        return false;
    }

    public static bool IsValidPhone(this string text, CultureInfo culture, bool isRequired)
    {
        return PhoneUtils.IsValidPhone(text, culture, isRequired);
    }

    public static bool IsEmpty(this string text)
    {
        if (string.IsNullOrEmpty(text?.Trim()))
            return true;
        return false;
    }

    /// <summary>
    /// The result is exactly maxChars long, three of them dots: "Hello world" with 8 gives
    /// "Hello...".
    /// </summary>
    public static string Truncate(this string text, int maxChars)
    {
        if (text?.Length > maxChars)
            text = $"{text.Substring(0, maxChars - 3)}...";

        return text;
    }

    /// <summary>
    /// Splits on single spaces; one-character words are left alone and the rest of each word keeps
    /// its case, so "hello wORLD a" gives "Hello WORLD a".
    /// </summary>
    public static string ToTitleCase(this string text)
    {
        if (text == null || text.Length == 0)
            return text;

        var words = text.Split(' ');

        for (int i = 0; i < words.Length; i++)
        {
            if (words[i].Length <= 1)
                continue;

            words[i] = $"{char.ToUpper(words[i][0])}{words[i].Substring(1)}";
        }

        return string.Join(" ", words);
    }

    /// <summary>
    /// Whitespace-only text comes back unchanged, and a leading space stays as the first character.
    /// </summary>
    public static string LowerFirstLetter(this string text)
    {
        if (IsEmpty(text))
            return text;

        var charArray = text.ToCharArray();
        charArray[0] = char.ToLower(charArray[0]);

        return new string(charArray);
    }

    public static string UpperFirstLetter(this string text)
    {
        if (IsEmpty(text))
            return text;

        var charArray = text.ToCharArray();
        charArray[0] = char.ToUpper(charArray[0]);

        return new string(charArray);
    }

    /// <summary>
    /// Needs at least one character, since First() throws on empty text; "hELLO" gives "Hello".
    /// </summary>
    public static string UpperFirstLetterOnly(this string text)
    {
        var firstLetter = char.ToUpper(text.First());

        return $"{firstLetter}{text.Substring(1).ToLower()}";
    }

    /// <summary>
    /// The loop stops one short of the end because each step may raise the next character:
    /// "new-york city" with '-' and ' ' gives "New-York City".
    /// </summary>
    public static string CapitalizeAfter(this string s, IEnumerable<char> chars, bool capitalizeFirstChar = true)
    {
        var charSet = new HashSet<char>(chars);
        var sb = new StringBuilder(s);

        for (int i = 0; i < sb.Length - 1; i++)
        {
            if (i == 0 & capitalizeFirstChar)
                sb[i] = char.ToUpper(sb[i]);

            if (charSet.Contains(sb[i]))
                sb[i + 1] = char.ToUpper(sb[i + 1]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Ordinal, case-sensitive equality; a null text matches a null item.
    /// </summary>
    public static bool In(this string text, params string[] items)
    {
        foreach(var item in items)
        {
            if (text == item)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Each non-whitespace character becomes '#', then the text from the last '#' on is replaced by
    /// the original last character: "ab cd" becomes "## ##", then "## #d".
    /// </summary>
    public static string Scramble(this string text)
    {
        var returnValue = text;

        if (!text.IsEmpty())
        {
            var scrambled = new Regex(@"\S").Replace(text, "#");
            var last = text[text.Length - 1];
            returnValue = $"{scrambled.Substring(0, scrambled.LastIndexOf('#'))}{last}";
        }

        return returnValue;
    }

    /// <summary>
    /// Removes each of \ / : * ? " &lt; &gt; |, or puts replace in its place; empty or
    /// whitespace-only text is returned as is.
    /// </summary>
    public static string ParseFileName(this string text, string replace = "")
    {
        if (!text.IsEmpty())
            return Regex.Replace(text, @"[\\/:*?""<>|]", replace);

        return text;
    }

    public static bool IsFileNameValid(this string fileName)
    {
        if (fileName.IsEmpty())
            return false;

        // \w covers Unicode letters, digits and underscore; with hyphen, dot and space these are
        // the only allowed characters.
        var pattern = @"^[\w\-. ]+$";
        return Regex.Match(fileName, pattern, RegexOptions.IgnoreCase).Success;
    }

    /// <summary>
    /// Null, or text shorter than length, comes back whole; "abcdef" with 2 gives "ef".
    /// </summary>
    public static string Right(this string text, int length)
    {
        return text?.Length >= length ? text.Substring(text.Length - length, length) : text;
    }

    public static string NullIfEmpty(this string text)
    {
        return text.IsEmpty() ? null : text;
    }

    public static string FormatPhoneNumber(this string phoneNumber)
    {
        return FormatPhoneNumber(phoneNumber, CultureInfo.CurrentCulture);
    }

    public static string FormatPhoneNumber(this string phoneNumber, CultureInfo culture)
    {
        return PhoneUtils.FormatPhone(phoneNumber, culture);
    }

    public static Dictionary<string, string> FormatPhoneNumber(this string phoneNumber, string ext, CultureInfo culture)
    {
        return PhoneUtils.FormatPhoneNumber(phoneNumber, ext, culture);
    }

    /// <summary>
    /// Accepts a US five-digit code with an optional four-digit suffix after a hyphen or space, or
    /// a Canadian letter-digit pattern with an optional single space; letters must be uppercase.
    /// </summary>
    public static bool IsValidZipCode(this string zipCode)
    {
        return IsValidUSZipCode(zipCode) || IsValidCanadianZipCode(zipCode);
    }

    public static bool IsValidUSZipCode(this string zipCode)
    {
        var regEx = @"^\d{5}(?:[-\s]\d{4})?$";
        return ValidateZipCode(zipCode, regEx);
    }

    public static bool IsValidCanadianZipCode(this string zipCode)
    {
        var regEx = @"^([ABCEGHJKLMNPRSTVXY]\d[ABCEGHJKLMNPRSTVWXYZ])\ {0,1}(\d[ABCEGHJKLMNPRSTVWXYZ]\d)$";
        return ValidateZipCode(zipCode, regEx);
    }

    /// <summary>
    /// True when the pattern matches; both patterns are anchored at both ends, so the whole input
    /// must fit.
    /// </summary>
    static bool ValidateZipCode(this string zipCode, string zipRegEx)
    {
        var containsErrors = false;

        var regex = new Regex(zipRegEx);
        var match = regex.Match(zipCode);

        if (match.Success)
            containsErrors = true;

        return containsErrors;
    }

    /// <summary>
    /// Only a Canadian code written without its space is valid and six characters long, so "A1B2C3"
    /// becomes "A1B 2C3".
    /// </summary>
    public static bool ShouldPostalCodeBeFormatted(this string postalCode, out string formattedPostalCode)
    {
        if (postalCode.IsValidZipCode() && postalCode.Length == 6)
        {
            formattedPostalCode = postalCode.Insert(3, " ");
            return true;
        }
        formattedPostalCode = null;
        return false;
    }

    /// <summary>
    /// Puts a space before a capital that starts a lowercase run after capitals, before any capital
    /// after a non-capital, and between a letter and a non-letter: "parseHTMLFile2" gives "parse
    /// HTML File 2".
    /// </summary>
    public static string CamelCaseToWords(this string s)
    {
        var regEx = new Regex(@"
                 (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])",
         RegexOptions.IgnorePatternWhitespace);

        return regEx.Replace(s, " ");
    }

    /// <summary>
    /// The first matching prefix ends the search; an empty list gives false.
    /// </summary>
    public static bool StartsWithAny(this string source, IEnumerable<string> strings, StringComparison stringComparison)
    {
        foreach (var start in strings)
            if (source.StartsWith(start, stringComparison))
                return true;

        return false;
    }

    /// <summary>
    /// Only the first occurrence is replaced, found by culture-sensitive IndexOf; "a-b-c" with "-"
    /// and "+" gives "a+b-c".
    /// </summary>
    public static string ReplaceFirst(this string text, string search, string replace)
    {
        int pos = text.IndexOf(search);
        if (pos < 0)
        {
            return text;
        }
        return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }

    /// <summary>
    /// A missing first marker starts at index 0, and a missing last marker runs to the end:
    /// "key=[value]" with "[" and "]" gives "value".
    /// </summary>
    public static string SubstringBetween(this string str, string firstString, string lastString)
    {
        int pos1 = str.IndexOf(firstString);
        pos1 = pos1 != -1 ? str.IndexOf(firstString) + firstString.Length : 0;
        int pos2 = str.IndexOf(lastString);
        pos2 = pos2 == -1 ? str.Length : pos2;
        return str.Substring(pos1, pos2 - pos1);
    }

    /// <summary>
    /// Turns the two-character sequences backslash-r and backslash-n into real carriage return and
    /// line feed characters.
    /// </summary>
    public static string StripSlashesLineBreak(this string s)
    {
        return s.Replace(@"\r", "\r").Replace(@"\n", "\n");
    }

    public static CoreMediaDocumentType GetFileDocumentTypeByExtension(this string extension, out string description)
    {
        // Trimming dots and spaces and uppercasing make ".jpg", "jpg " and "JPG" match alike; the
        // description reuses this form, e.g. "JPG image".
        var extensionFormatted = extension.Trim('.', ' ').ToUpperInvariant();

        switch (extensionFormatted)
        {
            case "PDF":
                description = $"{extensionFormatted} document";
                return CoreMediaDocumentType.Pdf;
            case "TXT":
                description = $"{extensionFormatted} document";
                return CoreMediaDocumentType.Text;
            case "PNG":
            case "JPG":
            case "BMP":
            case "JPEG":
                description = $"{extensionFormatted} image";
                return CoreMediaDocumentType.Image;
            case "MP4":
            case "MOV":
                description = $"{extensionFormatted} video";
                return CoreMediaDocumentType.Video;
            default:
                description = "unknown";
                return CoreMediaDocumentType.Undefined;
        }
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and returns 32 uppercase hex characters.
    /// </summary>
    public static string ToMd5(this string text)
    {
        using (MD5 md5Hash = MD5.Create())
        {
            var bytes = Encoding.UTF8.GetBytes(text);

            return Convert.ToHexString(md5Hash.ComputeHash(bytes));
        }
    }
}
