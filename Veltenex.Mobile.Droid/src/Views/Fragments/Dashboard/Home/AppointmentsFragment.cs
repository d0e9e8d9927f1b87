/*
 * Handles navigation requests from the appointments feed. The base handler runs first; then a
 * request for appointment details creates a new details fragment and shows it in the dashboard
 * container through the parent fragment manager, passing the navigation parameter on. Other routes
 * get only the base handling.
 */
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

public class AppointmentsFragment : HomeFeedBaseFragment<AppointmentsViewModel>, IHomeFeedBaseFragment
{
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        if (navigationRoute == NavigationRoutes.AppointmentDetailsFragment)
        {
            var appointmentDetailsFragment = new AppointmentDetailsFragment();
            NavigateToFragment(
                Resource.Id.dashboard_activity__fragment_layout,
                appointmentDetailsFragment,
                navigationParam,
                ParentFragmentManager);
        }
    }
}
