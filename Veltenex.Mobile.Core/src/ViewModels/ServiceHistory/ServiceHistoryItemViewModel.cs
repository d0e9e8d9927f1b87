/*
 * Abstract base for service history feed items, adding nothing to SMFeedItemViewModel.
 */
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory;

public abstract class ServiceHistoryItemViewModel : SMFeedItemViewModel
{
    protected ServiceHistoryItemViewModel()
    {
        
    }
}
