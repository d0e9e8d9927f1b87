/*
 * Extends the order header contract with emptiness and historical-note display flags.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract;

public interface IOrderHeaderFeedViewModel : IOrderHeaderViewModel, IEmptyStateAwareViewModel
{
    bool IsEmpty { get; }

    bool ShouldDisplayHistoricalViewNote { get; }
}
