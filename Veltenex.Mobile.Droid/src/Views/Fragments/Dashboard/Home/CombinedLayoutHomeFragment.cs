/*
 * Handles navigation from the combined home feed, which can lead to order summaries and to
 * appointment details. After the base handler runs, each of these two routes creates a fresh
 * fragment and shows it in the dashboard container through the parent fragment manager, carrying
 * the navigation parameter along.
 */
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

public class CombinedLayoutHomeFragment : HomeFeedBaseFragment<CombinedLayoutHomeViewModel>, IHomeFeedBaseFragment
{
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        // Routes without a case here fall through with no extra action, so they get only the base
        // handling and nothing throws.
        switch (navigationRoute)
        {
            case NavigationRoutes.OrderSummaryFragment:
                var orderSummaryFragment = new OrderSummaryFragment();
                NavigateToFragment(
                    Resource.Id.dashboard_activity__fragment_layout,
                    orderSummaryFragment,
                    navigationParam,
                    ParentFragmentManager);
                break;
                
            case NavigationRoutes.AppointmentDetailsFragment:
                var appointmentDetailsFragment = new AppointmentDetailsFragment();
                NavigateToFragment(
                    Resource.Id.dashboard_activity__fragment_layout,
                    appointmentDetailsFragment,
                    navigationParam,
                    ParentFragmentManager);
                break;
        }
    }
}
