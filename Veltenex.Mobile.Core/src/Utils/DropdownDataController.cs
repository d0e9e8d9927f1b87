/*
 * Keeps a dropdown's string items in step with a typed array, so that the selected position maps
 * back to a typed value. The constructor subscribes to the dropdown's selection changes and
 * applies the optional configurator. Each UpdateData overload fills the items through
 * InitializeData, then sets and records the starting selection through SetInitialIndex. When
 * FirstValueIsNone is on, a placeholder row is put first, which shifts dropdown positions one
 * ahead of Data indexes, and picking that row clears the selection. Dispose removes the event
 * handler.
 */
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.Utils;

public class DropdownDataController<T> : IDisposable
{
    private readonly int EmptyItemOffset;
    private readonly ControllerConfig Config;

    private T[]? Data;

    public DropdownDataController(DropdownItemsCollection dropdown, Action<ControllerConfig>? configurator)
    {
        Dropdown = dropdown;
        Dropdown.CurrentSelectionChanged += DropdownOnCurrentSelectionChanged;

        var config = new ControllerConfig();
        configurator?.Invoke(config);

        Config = config;
        // This is 1 with a placeholder row and 0 without, and it converts between dropdown
        // positions and Data indexes.
        EmptyItemOffset = Config.FirstValueIsNone
            ? 1
            : 0;
    }

    private DropdownItemsCollection Dropdown { get; }

    public OptionalResult<T> CurrentSelection
    {
        get
        {
            if (Dropdown.HasSelection())
            {
                if (Data == null)
                {
                    return OptionalResult<T>.None;
                }

                // Example: with a placeholder row, dropdown position 3 reads Data[2].
                var foundData = Data[Dropdown.CurrentSelection - EmptyItemOffset];
                // A null element in the array is reported as no selection.
                if (foundData == null)
                {
                    return OptionalResult<T>.None;
                }

                return foundData;
            }

            return OptionalResult<T>.None;
        }
    }

    public bool HasChanges
    {
        // This compares positions, not values; before any UpdateData the baseline is -1.
        get => InitialSelectionIndex != Dropdown.CurrentSelection;
    }

    private int InitialSelectionIndex = -1;

    public void UpdateData(T[] data)
    {
        InitializeData(data);
        SetInitialIndex(selectedIndex: -1);
    }

    public void UpdateData(T[] data, T selectedOption)
    {
        InitializeData(data);

        // IndexOf uses default equality, and an option that is not found gives -1, which leaves
        // nothing selected.
        var index = Array.IndexOf(data, selectedOption);
        SetInitialIndex(index);
    }

    public void UpdateData(T[] data, int selectedIndex)
    {
        InitializeData(data);
        SetInitialIndex(selectedIndex);
    }

    public void UpdateData(T[] data, Predicate<T> selectedOptionPredicate)
    {
        InitializeData(data);

        var index = Array.FindIndex(data, selectedOptionPredicate);
        SetInitialIndex(index);
    }

    private void SetInitialIndex(int selectedIndex)
    {
        // Negative or out-of-range indexes become -1, and when Data is null the lifted comparison
        // is false, which also gives -1. Example: index 1 with a placeholder row becomes position
        // 2.
        var index = selectedIndex >= 0
            && selectedIndex < Data?.Length
                ? selectedIndex
                : -1;

        if (index != -1)
        {
            index += EmptyItemOffset;
        }

        // The dropdown and the baseline get the same position, so HasChanges is false right after
        // an update.
        Dropdown.CurrentSelection = index;
        InitialSelectionIndex = index;
    }

    private void InitializeData(T[] data)
    {
        Data = data;

        // This starts as an empty sequence typed as IEnumerable, so the optional placeholder and
        // the converted items can be chained onto it.
        var items = Array.Empty<string>() as IEnumerable<string>;

        if (Config.FirstValueIsNone)
        {
            items = Yield(Config.NoneValueString);
        }

        items = items.Concat(data.Select(d => Config.ObjectToDropdownValueConverter(d)));

        // Select and Concat are deferred, so the converter runs only when this sequence is
        // enumerated.
        Dropdown.ReplaceWith(items);
    }

    private static IEnumerable<string> Yield(string item)
    {
        yield return item;
    }

    private void DropdownOnCurrentSelectionChanged()
    {
        // Picking the placeholder row clears the selection instead of leaving position 0 selected.
        if (Config.FirstValueIsNone && Dropdown.CurrentSelection == 0)
        {
            Dropdown.CurrentSelection = -1;
        }
    }

    public void Dispose()
    {
        Dropdown.CurrentSelectionChanged -= DropdownOnCurrentSelectionChanged;
    }

    /// <summary>
    /// By default there is no placeholder, the placeholder text comes from AppStrings.None, and
    /// items are shown through ToString with null shown as an empty string.
    /// </summary>
    public class ControllerConfig
    {
        public string NoneValueString { get; set; } = Resources.AppStrings.None;
        public bool FirstValueIsNone { get; set; } = false;
        public Func<T, string> ObjectToDropdownValueConverter { get; set; } = o => o?.ToString() ?? string.Empty;
    }
}
