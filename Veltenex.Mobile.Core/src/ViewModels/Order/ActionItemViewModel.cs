// One tile of an order's action bar; selecting it marks it selected.
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.ViewModels;

namespace Veltenex.Mobile.Core.ViewModels.Order;

public class ActionItemViewModel : FeedItemViewModel
{
    private bool isSelected;
    private bool hasBadge;

    public ActionItemViewModel(string title, OrderActionType orderActionType, bool isSelected)
    {
        Title = title;
        OrderActionType = orderActionType;
        IsSelected = isSelected;
        // SelectCommand wraps the SelectAsync override below, so running the command sets
        // IsSelected.
        SelectCommand = new AsyncRelayCommand(SelectAsync);
    }

    public string Title { get; }

    public OrderActionType OrderActionType { get; }

    public IAsyncRelayCommand SelectCommand { get; }

    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value);
    }

    /// <summary>
    /// HasBadge starts false, and only code outside this class changes it, through this setter.
    /// </summary>
    public bool HasBadge
    {
        get => hasBadge;
        set => SetProperty(ref hasBadge, value);
    }

    /// <summary>
    /// Only ever sets IsSelected to true; nothing in this class sets it back to false, so clearing
    /// the other tiles is left to whoever holds them.
    /// </summary>
    protected override Task SelectAsync()
    {
        IsSelected = true;
        return Task.CompletedTask;
    }
}
