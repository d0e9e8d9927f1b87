/*
 * Lists purchase orders so the user can pick one to link an item to, under a header with a
 * schedule text and a section text taken from PurchaseOrdersAmount. InitView finds the header
 * texts, the toolbar title and the list, and builds the adapter over the view model's
 * ItemsCollection. DoBind binds these views and sends list selections to ItemSelectedCommand. When
 * the view model requests the edit-purchase route, the fragment opens EditPurchaseOrderFragment
 * with the given parameter.
 */
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Adapters.PurchaseOrders;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder;

public class SelectPurchaseOrderToLinkItemFragment : SMBaseClosableFragment<SelectPurchaseOrderToLinkItemViewModel>
{
    private const int DefaultToolbarId = int.MinValue;
    
    // Views
    private TextView toolbarTitleTextView;
    private RecyclerView purchaseOrdersRecyclerView;
    private PurchaseOrdersItemsAdapter adapter;
    private TextView purchaseOrdersScheduledToTextView;
    private TextView sectionNameTextView;
    
    protected override int ResourceLayoutId => Resource.Layout.fragment_select_purchase_order_to_link_item;
    
    protected override int ToolbarBackButtonResId => DefaultToolbarId;

    /// <summary>
    /// The base class handles the request first, and then this fragment adds one route of its own.
    /// EditPurchasePage opens a new EditPurchaseOrderFragment as a closable screen and passes
    /// navigationParam to it unchanged. Every other route gets only the base handling.
    /// </summary>
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);
        if (navigationRoute == NavigationRoutes.EditPurchasePage)
        {
            var editPurchaseOrderFragment = new EditPurchaseOrderFragment();
            NavigateToClosableFragment(editPurchaseOrderFragment, navigationParam);
        }
    }

    protected override void InitView()
    {
        base.InitView();
        
        purchaseOrdersScheduledToTextView = View.FindViewById<TextView>(Resource.Id.purchase_orders_scheduled_to_tv);
        sectionNameTextView = View.FindViewById<TextView>(Resource.Id.sectionNameTextView);
        
        InitToolbarContent();
        InitPurchaseOrdersRecyclerView();
    }

    protected override void DoBind(BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<SelectPurchaseOrderToLinkItemViewModel>, SelectPurchaseOrderToLinkItemViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        // Base
        bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        bindingSet.Bind(purchaseOrdersScheduledToTextView).For(v => v.Text).To(vm => vm.PurchaseOrdersScheduledTo);
        bindingSet.Bind(sectionNameTextView).For(v => v.Text).To(vm => vm.PurchaseOrdersAmount);
    }
    
    /// <summary>
    /// The null-conditional calls skip setup when the list view is missing. The adapter is still
    /// created, so the Items and selection bindings in DoBind always have a target.
    /// </summary>
    private void InitPurchaseOrdersRecyclerView()
    {
        purchaseOrdersRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.purchase_orders_recyclerView);
        purchaseOrdersRecyclerView?.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        adapter = new PurchaseOrdersItemsAdapter(ViewModel.ItemsCollection);
        purchaseOrdersRecyclerView?.SetAdapter(adapter);
        
        // The same spacing_base value goes into both decoration arguments, and the float from
        // GetDimension is truncated to whole pixels.
        var spaceHeight = (int)Resources.GetDimension(Resource.Dimension.spacing_base);
        purchaseOrdersRecyclerView?.AddItemDecoration(new SpacesItemDecoration(spaceHeight, spaceHeight));
    }
    
    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);
    }
}
