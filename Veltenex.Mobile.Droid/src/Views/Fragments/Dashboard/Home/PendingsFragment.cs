using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

/// <summary>
/// "My work": the day's orders of the user; a picked order opens its summary.
/// </summary>
public class PendingsFragment : HomeFeedBaseFragment<PendingsViewModel>, IHomeFeedBaseFragment
{
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        if (navigationRoute == NavigationRoutes.OrderSummaryFragment)
        {
            NavigateToFragment(Resource.Id.dashboard_activity__fragment_layout, new OrderSummaryFragment(), navigationParam, ParentFragmentManager);
        }
    }
}
