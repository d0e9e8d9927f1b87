// A page that shows an empty state when it has nothing to list.
namespace Veltenex.Mobile.Core.ViewModels;

public interface IEmptyStateAwareViewModel
{
    bool IsEmpty { get; }
}
