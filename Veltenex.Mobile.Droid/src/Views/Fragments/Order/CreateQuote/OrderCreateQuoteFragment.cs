/*
 * Handles navigation for the quote creation screen. Scanner checks go to the base class. Once a
 * quote has been created, an OrderSummaryFragment is shown in the home fragment's host container
 * with the navigation parameter, and this screen closes. Other routes are ignored.
 */
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Droid;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;
using Mobile.Core.Mvvm.Common.Exceptions;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using AndroidX.Fragment.App;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.CreateQuote
{
    public class OrderCreateQuoteFragment : OrderCreateBaseFragment<OrderCreateQuoteViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_base_created_order_summary;

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            switch (navigationRoute)
            {
                case NavigationRoutes.CheckScanner:
                    base.OnNavigateRequested(navigationRoute, navigationParam);
                    break;
                case NavigationRoutes.NavigateToCreatedQuoteDialog:
                    var orderSummaryFragment = new OrderSummaryFragment();
                    NavigateToNewlyCreatedQuote(orderSummaryFragment, navigationParam);
                    GoBack();
                    break;
            }
        }

        private void NavigateToNewlyCreatedQuote(Fragment fragmentNavigateTo, object navigationParam)
        {
            var parentFragment = MainActivity.Instance.GetHomeFragmentInstance();
            // Unlike the follow-up flow, the home fragment's existing child back stack is left as
            // it is, so the summary is placed on top of whatever is already there.
            NavigateToFragment(Resource.Id.fragment_host_view2, fragmentNavigateTo, navigationParam, parentFragment.ChildFragmentManager);
        }
    }
}
