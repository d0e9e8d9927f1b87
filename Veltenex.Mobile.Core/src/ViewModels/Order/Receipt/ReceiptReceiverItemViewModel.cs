/*
 * Represents one selectable receipt email address. Each real change of IsChecked, whether from the
 * toggle command or the setter, notifies the listener so the owning page can re-evaluate its send
 * command.
 */
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Mobile.Core.Mvvm.Common.Commands;

namespace Veltenex.Mobile.Core.ViewModels.Order.Receipt;

public class ReceiptReceiverItemViewModel : SMFeedItemViewModel
{
    private readonly ISelectionChangedListener SelectionChangedListener;

    private bool isChecked;

    public ReceiptReceiverItemViewModel(string email, ISelectionChangedListener selectionChangedListener, bool isChecked = false)
    {
        SelectionChangedListener = selectionChangedListener;

        Email = email;

        // When isChecked is true, this already calls the listener during construction, before the
        // item is in any collection.
        IsChecked = isChecked;

        ToggleSelectionCommand = new RelayCommand(ToggleSelection);
    }

    public IRelayCommand ToggleSelectionCommand { get; }

    public string Email { get; }

    public bool IsChecked
    {
        get => isChecked;
        set
        {
            // SetProperty returns false when the value is unchanged, so setting the same value
            // does not notify the listener.
            if (SetProperty(ref isChecked, value))
            {
                SelectionChangedListener.OnSelectionChanged();
            }
        }
    }

    private void ToggleSelection()
    {
        IsChecked = !IsChecked;
    }
}
