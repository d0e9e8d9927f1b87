/*
 * Feed item with selection state; on an actual change it calls the OnItemSelected hook first, then
 * raises SelectionChanged with the new value.
 */
namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public abstract class SMSelectableFeedItemViewModel : SMFeedItemViewModel
{
    private bool isSelected;

    public event EventHandler<bool>? SelectionChanged;

    protected SMSelectableFeedItemViewModel()
    {
    }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Both notices run only when SetProperty reports a change.
            if (SetProperty(ref isSelected, value))
            {
                OnItemSelected(isSelected);
                SelectionChanged?.Invoke(this, isSelected);
            }
        }
    }

    protected virtual void OnItemSelected(bool isSelected)
    {
    }
}
