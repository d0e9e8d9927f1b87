/*
 * Keeps an Android EditText holding a whole number with culture group separators and at most
 * MaxDigits digits. Activate installs a key listener for digits and the group separator, and makes
 * this instance the field's only input filter and a text watcher. FilterFormatted rejects edits
 * that would leave too many digits. AfterTextChanged strips separators, parses the rest as an int
 * and hands it to SetNewFormattedNumber, which rewrites the text, moves the cursor and raises
 * PropertyChanged for Number. During that rewrite the watcher is detached and
 * IsChangingTextFromListener is set, so the new text passes the filter without triggering
 * AfterTextChanged again.
 */
using System;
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

public class EditTextIntFormatController : Java.Lang.Object, IInputFilter, ITextWatcher, INotifyPropertyChanged
{
    /// <summary>
    /// Group separators with at least one digit, so 1234567 renders as "1,234,567" under comma
    /// grouping.
    /// </summary>
    private const string MainFormat = "#,0";

    private static readonly Java.Lang.String Empty = new Java.Lang.String(string.Empty);

    private readonly EditText EditText;

    private readonly int MaxDigits;

    private readonly CultureInfo Culture;

    private readonly string GroupSeparator;

    private bool IsChangingTextFromListener;

    private OptionalResult<int> NumberInternal;

    public EditTextIntFormatController(EditText editText, int maxDigits)
        : this(editText, maxDigits, CultureInfo.CurrentUICulture)
    {
    }

    public EditTextIntFormatController(EditText editText, int maxDigits, CultureInfo culture)
    {
        if (maxDigits <= 0)
        {
            throw new ArgumentException(nameof(maxDigits));
        }

        EditText = editText ?? throw new ArgumentNullException(nameof(editText));
        MaxDigits = maxDigits;
        Culture = culture;
        // Taken from the currency settings; both the key listener and the separator stripping use
        // it.
        GroupSeparator = Culture.NumberFormat.CurrencyGroupSeparator;
    }

    public void Activate()
    {
        // Set before the key listener, because a number input type installs the default digits
        // listener in its place.
        EditText.InputType = Android.Text.InputTypes.ClassNumber;
        EditText.KeyListener = (IKeyListener)DigitsKeyListener.GetInstance("0123456789" + GroupSeparator);
        EditText.SetFilters(new IInputFilter[] { this });
        EditText.AddTextChangedListener(this);
    }

    public OptionalResult<int> Number
    {
        get => NumberInternal;
        // Setting the value formats it and keeps the cursor at the current selection end, shifted
        // past any separators that were added or removed.
        set => SetNewFormattedNumber(value, MainFormat, EditText.SelectionEnd);
    }

    public Java.Lang.ICharSequence? FilterFormatted(Java.Lang.ICharSequence? source, int start, int end, ISpanned? dest,
        int dstart, int dend)
    {
        if (IsChangingTextFromListener)
        {
            // already handled the changes on caller method, nothing left to do
            return null;
        }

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

        // Only digits are counted, so separators do not count; with MaxDigits 4, typing a fifth
        // digit into "1,234" is rejected.
        if (CountNumbers(positionedString) <= MaxDigits)
        {
            return !deleteText ? null : source;
        }

        // A rejected insertion becomes an empty string, so nothing is typed; a rejected deletion
        // returns the removed span, which puts it back.
        return !deleteText ? Empty : dest.SubSequenceFormatted(dstart, dend);
    }

    private static int CountNumbers(string s)
    {
        return s.Count(char.IsDigit);
    }

    public void AfterTextChanged(IEditable? s)
    {
        var previousSelection = EditText.SelectionEnd;

        var originalString = s?.ToString();
        originalString = RemoveGroupSeparators(originalString);

        // Text that does not parse clears the field and sets Number to None; this covers an empty
        // field and values beyond int range.
        if (int.TryParse(originalString, NumberStyles.Any, Culture, out var number))
        {
            SetNewFormattedNumber(number, MainFormat, previousSelection);
            return;
        }

        SetNewFormattedNumber(OptionalResult<int>.None, string.Empty, 0);
    }

    private void SetNewFormattedNumber(OptionalResult<int> number, string format, int previousSelection)
    {
        EditText.RemoveTextChangedListener(this);

        if (!number.TryGetValue(out var nonNullableNumber))
        {
            NumberInternal = OptionalResult<int>.None;
            EditText.Text = string.Empty;
        }
        else
        {
            var oldNumber = NumberInternal;
            NumberInternal = nonNullableNumber;

            var formatted = nonNullableNumber.ToString(format, Culture);

            // Computed before the text is assigned, because it compares against the separators in
            // the current EditText.Text.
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

    private int GetCurrentSelection(int currentSelection, string formattedString, OptionalResult<int> oldNumber)
    {
        var separatorsInFormattedOriginalString = CountSubstring(EditText.Text, GroupSeparator);
        var separatorsInFormattedString =
            CountSubstring(formattedString, GroupSeparator) - separatorsInFormattedOriginalString;

        var finalStringLenght = formattedString.Length;

        if (currentSelection == -1)
        {
            currentSelection = finalStringLenght;
        }
        else
        {
            var hasOldNumberSameValue = oldNumber.HasResult && oldNumber.Result == NumberInternal.Result;
            // Typing a fourth 9 into "999" puts the cursor at 4; "9,999" adds one separator to a
            // changed value, so the cursor moves to 5. Restoring a deleted separator for an
            // unchanged value leaves the cursor where it was.
            if (!hasOldNumberSameValue || separatorsInFormattedString != 1)
            {
                currentSelection += separatorsInFormattedString;
            }
        }

        // Clamped to [0, formatted length] so SetSelection gets a valid index.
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

        // Counts non-overlapping ordinal matches by restarting each search after the previous
        // match.
        var nextIndex = text.IndexOf(value, 0, StringComparison.Ordinal);

        while (nextIndex != -1)
        {
            nextIndex = text.IndexOf(value, nextIndex + value.Length, StringComparison.Ordinal);
            count++;
        }

        return count;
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
