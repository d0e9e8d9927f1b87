/*
 * Shows the chosen day's purchase orders in a vertical list bound to the view model, with a title,
 * a scheduled-to label, an empty state and a create button. A request to edit or create a purchase
 * order opens a new fragment of the matching type through NavigateToClosableFragment, which
 * receives the request's parameter. While layout events are subscribed, a list-updated request
 * from the view model scrolls the list to the top.
 */
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.FloatingActionButton;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Adapters.PurchaseOrders;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

/// <summary>
/// The purchase-orders tab: the chosen day's purchase orders; a picked one opens for editing and
/// the button creates a new one, both as closable screens.
/// </summary>
public class PurchaseOrdersFragment : DrawerAwareBaseFragment<PurchaseOrdersViewModel>
{
    private TextView titleTextView;
    private TextView scheduledToTextView;
    private RecyclerView recyclerView;
    private PurchaseOrdersItemsAdapter adapter;
    private FloatingActionButton createButton;
    private View emptyView;
    private TextView emptyViewTitleTextView;
    private TextView emptyViewDescriptionTextView;

    public PurchaseOrdersFragment(DrawerLayout drawerLayout) : base(drawerLayout)
    {
    }

    protected override int ResourceLayoutId => Resource.Layout.fragment_purchase_orders;

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        // The base class handles every request first. Routes other than the two below are left to
        // it alone.
        base.OnNavigateRequested(navigationRoute, navigationParam);

        switch (navigationRoute)
        {
            case NavigationRoutes.EditPurchaseOrder:
                // A new fragment instance is created for each request and given that request's
                // parameter.
                NavigateToClosableFragment(new EditPurchaseOrderFragment(), navigationParam);
                break;
            case NavigationRoutes.CreateNewPurchaseOrder:
                NavigateToClosableFragment(new CreatePurchaseOrderFragment(), navigationParam);
                break;
        }
    }

    protected override void InitView()
    {
        base.InitView();

        titleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);
        scheduledToTextView = View.FindViewById<TextView>(Resource.Id.purchase_orders_scheduled_to_tv);
        recyclerView = View.FindViewById<RecyclerView>(Resource.Id.purchase_orders_recyclerView);
        recyclerView.SetLayoutManager(new LinearLayoutManager(RequireContext()));
        // The adapter starts from the collection as it is now, and the one-way binding in DoBind
        // keeps it current afterwards.
        adapter = new PurchaseOrdersItemsAdapter(ViewModel.ItemsCollection);
        recyclerView.SetAdapter(adapter);
        createButton = View.FindViewById<FloatingActionButton>(Resource.Id.purchase_orders_create_button);
        emptyView = View.FindViewById<View>(Resource.Id.empty_state_container);
        emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.empty_view_title);
        emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.empty_view_description);
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<PurchaseOrdersViewModel>, PurchaseOrdersViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(titleTextView).For(v => v.Text).To(vm => vm.Title);
        bindingSet.Bind(scheduledToTextView).For(v => v.Text).To(vm => vm.PurchaseOrdersScheduledTo);
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        bindingSet.Bind(createButton).For(v => v.BindClick()).To(vm => vm.CreateNewPurchaseOrderCommand);
        // The list and the empty view are bound to IsEmpty in opposite senses, so only one of them
        // shows.
        bindingSet.Bind(recyclerView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);
        bindingSet.Bind(emptyView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);
        bindingSet.Bind(emptyViewTitleTextView).For(v => v.Text).To(vm => vm.EmptyViewTitle);
        bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.EmptyViewDescription);
    }

    protected override void SubscribeForLayoutEvents()
    {
        base.SubscribeForLayoutEvents();
        // Attached here and detached in UnsubscribeForLayoutEvents, so list updates reach this
        // view only while its layout events are subscribed.
        ViewModel.ListUpdatedInteraction.Requested += OnListUpdated;
    }

    protected override void UnsubscribeForLayoutEvents()
    {
        base.UnsubscribeForLayoutEvents();
        ViewModel.ListUpdatedInteraction.Requested -= OnListUpdated;
    }

    /// <summary>
    /// Jumps to the first item without animation, so the updated list is seen from its top.
    /// </summary>
    private void OnListUpdated(object sender, EventArgs e) => recyclerView.ScrollToPosition(0);
}
