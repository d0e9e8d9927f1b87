/*
 * Shared empty base so appointment, section and pending rows form one feed type.
 */
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public abstract class HomeItemViewModel : SMFeedItemViewModel
{
}
