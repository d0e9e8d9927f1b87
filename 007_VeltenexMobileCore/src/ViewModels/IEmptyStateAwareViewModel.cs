namespace Veltenex.Mobile.Core.ViewModels;

/// <summary>
/// A page that shows an empty state when it has nothing to list.
/// </summary>
public interface IEmptyStateAwareViewModel
{
    bool IsEmpty { get; }
}
