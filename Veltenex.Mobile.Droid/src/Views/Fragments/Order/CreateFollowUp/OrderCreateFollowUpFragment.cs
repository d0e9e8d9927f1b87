/*
 * Handles navigation for the follow-up creation screen. Scanner checks go to the base class. When
 * a follow-up has been created, the home fragment's child back stack is emptied, an
 * OrderSummaryFragment is shown in its host container with the navigation parameter, and this
 * screen closes. Other routes are ignored.
 */
using AndroidX.Fragment.App;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid;
using Mobile.Core.Utilities;
using Mobile.Core.Mvvm.Common.Exceptions;
using Mobile.Core.Mvvm.Droid.Extensions;
using Veltenex.Mobile.Core.ViewModels.Order.FollowUp;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.CreateFollowUp
{
    public class OrderCreateFollowUpFragment : OrderCreateBaseFragment<OrderCreateFollowUpViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_base_created_order_summary;

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            switch (navigationRoute)
            {
                case NavigationRoutes.CheckScanner:
                    base.OnNavigateRequested(navigationRoute, navigationParam);
                    break;
                case NavigationRoutes.NavigateToCreatedFollowUpDialog:
                    var orderSummaryFragment = new OrderSummaryFragment();
                    NavigateToNewlyCreatedFollowUp(orderSummaryFragment, navigationParam);
                    // This screen closes only after the summary has been handed to the home
                    // fragment's child manager.
                    GoBack();
                    break;
            }
        }
        private void NavigateToNewlyCreatedFollowUp(Fragment fragmentNavigateTo, object navigationParam)
        {
            var parentFragment = MainActivity.Instance.GetHomeFragmentInstance();
            // The count is captured before the loop, and each synchronous pop removes one entry.
            // The summary is therefore navigated to on an emptied stack.
            var childFragmentManagerBackStackCount = parentFragment.ChildFragmentManager.BackStackEntryCount;
            if (childFragmentManagerBackStackCount > 0)
            {
                for (var i = 0; i < childFragmentManagerBackStackCount; i++)
                {
                    parentFragment.ChildFragmentManager.PopBackStackImmediate();
                }
            }

            NavigateToFragment(Resource.Id.fragment_host_view2, fragmentNavigateTo, navigationParam, parentFragment.ChildFragmentManager);
        }
    }
}
