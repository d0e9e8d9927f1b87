/*
 * Placeholder tab page that only exposes coming-soon title and description strings; it has no
 * commands or data.
 */
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class MoreViewModel : SMBasePageViewModel
{
    public MoreViewModel()
    {
    }

    public string ComingSoonTitle => AppStrings.ComingSoonTitle;
    public string ComingSoonDescription => AppStrings.ComingSoonDescription;
}
