/*
 * Keeps the position and the text of the picked option in step. Each setter works out the other
 * half and goes through Select, which raises notices for both properties and then
 * CurrentSelectionChanged, but only when something changed. Views drive the selection through
 * SelectionChangedCommand, passing a position.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Mobile.Core.Mvvm.Common.Collections;

// The options of a dropdown and the one picked: CurrentSelection is its position (-1 = none), SelectedOption its text.
public class DropdownItemsCollection : ObservableRangeCollection<string>
{
    private int currentSelection = -1;
    private string selectedOption;

    public DropdownItemsCollection()
    {
        SelectionChangedCommand = new RelayCommand<int>(position => CurrentSelection = position);
    }

    public event Action CurrentSelectionChanged;

    public RelayCommand<int> SelectionChangedCommand { get; }

    public int CurrentSelection
    {
        get => currentSelection;
        // Out-of-range positions clear the selection: with three options, 5 or -2 both give -1 and
        // null text.
        set => Select(value >= 0 && value < Count ? value : -1, value >= 0 && value < Count ? this[value] : null);
    }

    // Text not among the options is kept, with no position.
    public string SelectedOption
    {
        get => selectedOption;
        set => Select(value == null ? -1 : IndexOf(value), value);
    }

    public bool HasSelection() => CurrentSelection >= 0;

    public void ResetSelection() => CurrentSelection = -1;

    public bool? TryInitWithSelectedValue(string[] options, string selectedValue)
    {
        ReplaceWith(options);
        SelectedOption = Contains(selectedValue) ? selectedValue : null;
        // Returns null when no value was asked for, otherwise whether it was found; a value
        // missing from the options clears the selection.
        return selectedValue == null ? null : HasSelection();
    }

    public bool? TryInitWithSelectedIndex(string[] options, int selectedIndex)
    {
        ReplaceWith(options);
        CurrentSelection = selectedIndex;
        // Never null here; it is false when the index lay outside the new options.
        return HasSelection();
    }

    public bool IsChangedFromInitialSelection(string initialValue) => SelectedOption != initialValue;

    public T TryGetOriginalObject<T>(IEnumerable<T> source, Func<T, string> toText) =>
        SelectedOption == null ? default : source.FirstOrDefault(item => toText(item) == SelectedOption);

    private void Select(int position, string option)
    {
        // Returning early keeps repeated sets with the same selection from raising notices again.
        if (position == currentSelection && option == selectedOption)
        {
            return;
        }

        currentSelection = position;
        selectedOption = option;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentSelection)));
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedOption)));
        CurrentSelectionChanged?.Invoke();
    }
}
