/*
 * Keeps an Android EditText holding a culture-formatted decimal number, with group separators and
 * limits on whole and decimal digit counts. Activate installs a key listener for digits and both
 * separators, and makes this instance the field's only input filter and a text watcher.
 * FilterFormatted rejects any edit whose result would break the digit limits. AfterTextChanged
 * parses the accepted text and passes it to SetNewFormattedNumber, which rewrites the text, moves
 * the cursor past added or removed separators and raises PropertyChanged for Number. During the
 * rewrite the watcher is detached and IsChangingTextFromListener lets the new text through the
 * filter, so the rewrite does not loop back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Mobile.Core.Utilities;
using Math = System.Math;

namespace Mobile.Core.Common.Droid.Utility;

public class EditTextDecimalFormatController : Java.Lang.Object, IInputFilter, ITextWatcher, INotifyPropertyChanged
{
    private const string FormatPattern = "#,0.";

    private static readonly Java.Lang.String Empty = new Java.Lang.String(string.Empty);

    private static readonly Dictionary<int, Dictionary<int, string>> CachedHelperFormats = new();

    private readonly EditText EditText;

    private readonly int MaxDecimalDigits;

    private readonly int MaxWholeDigits;

    private readonly CultureInfo Culture;

    private readonly string DecimalSeparator;

    private readonly string GroupSeparator;

    private readonly string MainFormat;

    /// <summary>
    /// When false, numbers are written with the culture's default ToString, so neither grouping nor
    /// a fixed number of decimals is applied.
    /// </summary>
    private readonly bool ApplayDecimalFormatter;

    /// <summary>
    /// Maps a count n of typed decimal digits to a format that shows exactly n decimals; GetFormat
    /// uses it when the user's text ends in zeros.
    /// </summary>
    private readonly Dictionary<int, string> HelperFormats;

    private bool IsChangingTextFromListener;

    private OptionalResult<decimal> NumberInternal;

    public EditTextDecimalFormatController(EditText editText, int maxWholeDigits, int maxDecimalDigits,
        bool applayDecimalFormatter = true)
        : this(editText, maxWholeDigits, maxDecimalDigits, CultureInfo.CurrentUICulture, applayDecimalFormatter)
    {
    }

    public EditTextDecimalFormatController(EditText editText, int maxWholeDigits, int maxDecimalDigits,
        CultureInfo culture, bool applayDecimalFormatter = true)
    {
        if (maxWholeDigits <= 0)
        {
            throw new ArgumentException(nameof(maxWholeDigits));
        }

        if (maxDecimalDigits <= 0)
        {
            throw new ArgumentException(nameof(maxDecimalDigits));
        }

        EditText = editText ?? throw new ArgumentNullException(nameof(editText));
        MaxWholeDigits = maxWholeDigits;
        MaxDecimalDigits = maxDecimalDigits;
        Culture = culture;
        DecimalSeparator = Culture.NumberFormat.NumberDecimalSeparator;
        // The group separator comes from the currency settings and the decimal separator from the
        // number settings; the key listener, filter and parser all use these two values.
        GroupSeparator = Culture.NumberFormat.CurrencyGroupSeparator;
        // With maxDecimalDigits 2 this gives "#,0.##", so 1234.5 renders as "1,234.5" under comma
        // grouping and trailing decimal zeros are dropped.
        MainFormat = FormatPattern + new string('#', maxDecimalDigits);
        ApplayDecimalFormatter = applayDecimalFormatter;
        HelperFormats = GetHelperFormats(maxDecimalDigits);
    }

    public void Activate()
    {
        // Set before the key listener, because a number input type installs the default digits
        // listener in its place.
        EditText.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
        EditText.KeyListener =
            (IKeyListener)DigitsKeyListener.GetInstance("0123456789" + DecimalSeparator + GroupSeparator);
        EditText.SetFilters(new IInputFilter[] { this });
        EditText.AddTextChangedListener(this);
    }

    public OptionalResult<decimal> Number
    {
        get => NumberInternal;
        set => SetNewFormattedNumber(value, MainFormat, EditText.SelectionEnd, false);
    }

    private static Dictionary<int, string> GetHelperFormats(int num)
    {
        if (CachedHelperFormats.TryGetValue(num, out var dict))
        {
            return dict;
        }

        var newDict = Enumerable.Range(1, num).ToDictionary(n => n, n => FormatPattern + new string('0', n));
        CachedHelperFormats[num] = newDict;

        return newDict;
    }

    public Java.Lang.ICharSequence? FilterFormatted(Java.Lang.ICharSequence? source, int start, int end, ISpanned? dest,
        int dstart, int dend)
    {
        if (IsChangingTextFromListener)
        {
            return null;
        }

        // Builds the text as it would look after the edit by applying the insertion or deletion to
        // a copy of the current content.
        var sb = new Java.Lang.StringBuilder(dest!.ToString());

        var deleteText = start == 0 && end == 0;

        if (deleteText)
        {
            sb.Delete(dstart, dend);
        }
        else
        {
            var sub = source!.SubSequence(start, end);
            sb.Replace(dstart, dend, sub);
        }

        var positionedString = sb.ToString();

        // Accepted insertions return null, which keeps the typed text; accepted deletions return
        // the source unchanged.
        if (CheckIfValid(positionedString))
        {
            return !deleteText ? null : source;
        }

        // A rejected insertion is replaced by an empty string, so nothing is typed; with
        // MaxWholeDigits 3, a fourth whole digit typed into "123" is dropped.
        if (!deleteText)
        {
            return Empty;
        }

        // A rejected deletion returns the removed span as its replacement, which puts it back;
        // deleting the separator from "12.5" with MaxWholeDigits 2 would leave 3 whole digits, so
        // the deletion is undone.
        return dest.SubSequenceFormatted(dstart, dend);
    }

    private bool CheckIfValid(string s)
    {
        // Only digits are counted, so group separators never count toward the limits; text with
        // two or more decimal separators splits into three or more parts and is rejected.
        var decimalSeparatedArray = s.Split(new[] { DecimalSeparator }, StringSplitOptions.None);

        switch (decimalSeparatedArray.Length)
        {
            case 1:
                return CountNumbers(decimalSeparatedArray[0]) <= MaxWholeDigits;
            case 2:
                return CountNumbers(decimalSeparatedArray[0]) <= MaxWholeDigits &&
                       CountNumbers(decimalSeparatedArray[1]) <= MaxDecimalDigits;
            default:
                return false;
        }
    }

    private static int CountNumbers(string s)
    {
        return s.Count(char.IsDigit);
    }

    public void AfterTextChanged(IEditable? s)
    {
        var previousSelection = EditText.SelectionEnd;

        var text = s?.ToString();
        text = RemoveGroupSeparators(text);

        // The format drops a bare trailing decimal separator, so this flag lets
        // SetNewFormattedNumber add it back and keeps "12." editable.
        var endsWithDecimalSeparator = text.EndsWith(DecimalSeparator);

        if (decimal.TryParse(text, NumberStyles.Any, Culture, out var number))
        {
            SetNewFormattedNumber(number, GetFormat(text), previousSelection, endsWithDecimalSeparator);
            return;
        }

        // Text that does not parse, such as an empty field, clears the field and sets Number to
        // None.
        SetNewFormattedNumber(OptionalResult<decimal>.None, string.Empty, 0, endsWithDecimalSeparator);
    }

    private void SetNewFormattedNumber(OptionalResult<decimal> number, string format, int previousSelection,
        bool endsWithDecimalSeparator)
    {
        EditText.RemoveTextChangedListener(this);

        if (!number.TryGetValue(out var nonNullableNumber))
        {
            NumberInternal = OptionalResult<decimal>.None;
            EditText.Text = string.Empty;
        }
        else
        {
            var oldNumber = NumberInternal;
            NumberInternal = nonNullableNumber;

            var formatted = string.Empty;
            if (ApplayDecimalFormatter)
            {
                formatted = nonNullableNumber.ToString(format, Culture);
            }
            else
            {
                formatted = nonNullableNumber.ToString(Culture);
            }

            if (endsWithDecimalSeparator)
            {
                formatted += DecimalSeparator;
            }

            // Computed before the text is assigned, because GetCurrentSelection compares against
            // the separators still present in EditText.Text.
            var positionCursorAt = GetCurrentSelection(previousSelection, formatted, oldNumber);

            // use flag so settings are not made within AfterTextChanged()
            IsChangingTextFromListener = true;
            EditText.Text = formatted;
            IsChangingTextFromListener = false;

            EditText.SetSelection(positionCursorAt);
        }

        OnPropertyChanged(nameof(Number));

        EditText.AddTextChangedListener(this);
    }

    private int GetCurrentSelection(int currentSelection, string formattedString, OptionalResult<decimal> oldNumber)
    {
        var separatorsInFormattedOriginalString = CountSubstring(EditText.Text, GroupSeparator);
        var separatorsInFormattedString =
            CountSubstring(formattedString, GroupSeparator) - separatorsInFormattedOriginalString;

        var finalStringLenght = formattedString.Length;

        // A SelectionEnd of -1 means there is no selection, so the cursor goes to the end.
        if (currentSelection == -1)
        {
            currentSelection = finalStringLenght;
        }
        else
        {
            var hasOldNumberSameValue = oldNumber.HasResult && oldNumber.Result == NumberInternal.Result;
            // Typing a fourth 9 into "999" leaves the cursor at 4. "9,999" adds one separator and
            // the value changed, so the cursor moves to 5, after the last digit. Deleting the
            // comma in "1,234" gives the same value with one separator restored, so the cursor is
            // not shifted.
            if (!hasOldNumberSameValue || separatorsInFormattedString != 1)
            {
                currentSelection += separatorsInFormattedString;
            }
        }

        currentSelection = Math.Max(0, currentSelection);
        currentSelection = Math.Min(currentSelection, finalStringLenght);

        return currentSelection;
    }

    private static int CountSubstring(string? text, string value)
    {
        if (text == null)
        {
            return 0;
        }

        var count = 0;

        var nextIndex = text.IndexOf(value, 0, StringComparison.Ordinal);

        while (nextIndex != -1)
        {
            nextIndex = text.IndexOf(value, nextIndex + value.Length, StringComparison.Ordinal);
            count++;
        }

        return count;
    }

    private string GetFormat(string text)
    {
        var indexOfDecimalSeparator = text.IndexOf(DecimalSeparator, StringComparison.Ordinal);
        if (indexOfDecimalSeparator == -1)
        {
            return MainFormat;
        }

        // ending with 0s - usually user is willing to write decimal part, but still hasn't added any value there just yet
        if (text.EndsWith('0'))
        {
            // For "1.50" the separator is at index 1, so 4 - 1 - 1 = 2 decimals and "#,0.00" keeps
            // "1.50", where MainFormat would give "1.5". The keys run from 1 to MaxDecimalDigits,
            // the same limit CheckIfValid enforces.
            var decimalValueLength = text.Length - 1 - indexOfDecimalSeparator;

            // Get value that user currently has entered
            return HelperFormats[decimalValueLength];
        }

        return MainFormat;
    }

    private string RemoveGroupSeparators(string originalString)
    {
        return originalString.Replace(GroupSeparator, string.Empty);
    }

    public void BeforeTextChanged(Java.Lang.ICharSequence? s, int start, int count, int after)
    {
    }

    public void OnTextChanged(Java.Lang.ICharSequence? s, int start, int before, int count)
    {
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
