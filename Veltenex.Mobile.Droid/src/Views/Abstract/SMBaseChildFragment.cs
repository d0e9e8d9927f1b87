using AndroidX.Fragment.App;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments;
using Veltenex.Mobile.Droid.Views.Fragments.Order.CreateFollowUp;
using Veltenex.Mobile.Droid.Views.Fragments.Order.LinkedQuotes;
using Veltenex.Mobile.Droid.Views.Fragments.ServiceHistory;

namespace Veltenex.Mobile.Droid.Views.Abstract;

/// <summary>
/// An order page shown below the order summary (notes, items, documents …). Its view model's
/// header (kebab menu, status change) raises the same routes on every page; they are handled here.
/// </summary>
public abstract class SMBaseChildFragment<TViewModel> : SMBaseBaseFragment<TViewModel>
    where TViewModel : class, INavigationViewModel
{
    private static readonly NavigationRoutes[] HeaderRoutes =
    {
        NavigationRoutes.SendReceipt, NavigationRoutes.OrderCreateFollowUp, NavigationRoutes.LinkedQuotes,
        NavigationRoutes.ServiceHistory, NavigationRoutes.OrderView, NavigationRoutes.OrderViewLinkedQuote
    };

    /// <summary>
    /// Position of this page's tile in the view model's action row; -1 when it has none.
    /// </summary>
    protected int CurrentActionIndex { get; set; } = -1;

    protected bool IsNavigationRouteAlreadyHandled(NavigationRoutes route) => HeaderRoutes.Contains(route);

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        switch (navigationRoute)
        {
            case NavigationRoutes.SendReceipt:
                NavigateToClosableFragment(new SendReceiptFragment(), navigationParam);
                break;
            case NavigationRoutes.OrderCreateFollowUp:
                NavigateToClosableFragment(new OrderCreateFollowUpFragment(), navigationParam);
                break;
            case NavigationRoutes.LinkedQuotes:
            case NavigationRoutes.ServiceHistory:
                Fragment fragment = navigationRoute == NavigationRoutes.LinkedQuotes ? new OrderLinkedQuotesFragment() : new ServiceHistoryListFragment();
                NavigateToFragment(Resource.Id.contentFrameLayout, fragment, navigationParam, MainActivity.Instance.GetHomeFragmentInstance().ChildFragmentManager);
                break;
            case NavigationRoutes.OrderView:
            case NavigationRoutes.OrderViewLinkedQuote:
                // The new status needs the order loaded again: the order is closed down to the list.
                ParentFragmentManager.PopBackStackImmediate(nameof(OrderSummaryFragment), FragmentManager.PopBackStackInclusive);
                break;
        }
    }
}
