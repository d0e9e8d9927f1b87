/*
 * Lets the user search for items to add to a purchase order, using a horizontal row of chips, a
 * search field with a button, a vertical result list and an empty-state block. InitView finds the
 * views, hooks the button click and the keyboard's editor action, and builds both adapters over
 * the view model's collections. DoBind then binds the texts, lists and visibility, and binds the
 * search field two-way. The Search key and the button both end in PerformSearch, which runs the
 * view model's SearchCommand. Dispose removes the two hooks that InitView added.
 */
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Adapters.PurchaseOrders;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder;

public class SearchItemsForPurchaseOrderFragment : SMBaseClosableFragment<SearchItemsForPurchaseOrderViewModel>, TextView.IOnEditorActionListener
{
    // Views
    private TextView toolbarTitleTextView;
    private RecyclerView chipsItemsRecyclerView;
    private OrderItemsSearchChipItemsAdapter chipItemsAdapter;
    private RecyclerView searchItemsRecyclerView;
    private SearchItemsForPurchaseOrderItemsAdapter adapter;
    private MaterialButton orderDetailsSearchButton;
    private TextInputLayout orderDetailsSearchInputLayout;
    private ConstraintLayout emptyViewLayoutRoot;
    private TextView emptyViewTitleTextView;
    private TextView emptyViewDescriptionTextView;
    private TextView sectionNameTextView;
    
    protected override int ResourceLayoutId => Resource.Layout.fragment_search_items_for_purchase_order;

    protected override int ToolbarBackButtonResId => int.MinValue;

    /// <summary>
    /// Handles keys from the search field's soft keyboard. Only the Search action triggers a
    /// search, and it returns true to mark the event as consumed. Any other action returns false so
    /// the default handling still runs.
    /// </summary>
    public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
    {
        if (actionId == ImeAction.Search)
        {
            PerformSearch(v);
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Removes the editor-action listener and the click handler that InitView set, so the views
    /// stop calling back into this fragment. The handlers are removed only on explicit disposal,
    /// not when disposing is false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            orderDetailsSearchInputLayout?.EditText?.SetOnEditorActionListener(null);
            orderDetailsSearchButton.Click -= OrderDetailsSearchButtonOnClick;
        }
        base.Dispose(disposing);
    }

    protected override void InitView()
    {
        base.InitView();
        
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);

        orderDetailsSearchButton = View.FindViewById<MaterialButton>(Resource.Id.order_details_search_button);
        orderDetailsSearchButton.Click += OrderDetailsSearchButtonOnClick;
        
        orderDetailsSearchInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.order_details_search_input_layout);
        orderDetailsSearchInputLayout?.EditText?.SetOnEditorActionListener(this);
        
        emptyViewLayoutRoot = View.FindViewById<ConstraintLayout>(Resource.Id.empty_state_layout_root);
        emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.emptyViewTitleTextView);
        emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.empty_empty_description_tv);
        sectionNameTextView = View.FindViewById<TextView>(Resource.Id.sectionNameTextView);
        
        InitChipsItemsRecyclerView();
        InitRecyclerView();
    }

    /// <summary>
    /// Relies on InitView having run first, because it binds to the adapters and views that
    /// InitView creates. The hint is bound a single time, and IsSearchEmpty shows or hides the
    /// empty-state block.
    /// </summary>
    protected override void DoBind(BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<SearchItemsForPurchaseOrderViewModel>, SearchItemsForPurchaseOrderViewModel> bindingSet)
    {
        base.DoBind(bindingSet);
        
        // Base
        bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title).OneWay();
        bindingSet.Bind(chipItemsAdapter).For(v => v.Items).To(vm => vm.ChipsCollection).OneWay();
        bindingSet.Bind(chipItemsAdapter).For(v => v.SelectionChangedCommand).To(vm => vm.ChipSelectedCommand);
        
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        
        bindingSet.Bind(orderDetailsSearchButton).For(v => v.Text).To(vm => vm.SearchButtonTitle);
        bindingSet.Bind(orderDetailsSearchInputLayout).For(v => v.Hint).To(vm => vm.SearchPlaceholderString).OneTime();
        // Two-way, so text typed by the user flows into SearchQuery, and a value set by the view
        // model shows in the field.
        bindingSet.Bind(orderDetailsSearchInputLayout).For(v => v.EditText.Text).To(vm => vm.SearchQuery).TwoWay();

        bindingSet.Bind(emptyViewLayoutRoot).For(v => v.BindVisible()).To(vm => vm.IsSearchEmpty);
        bindingSet.Bind(emptyViewTitleTextView).For(v => v.Text).To(vm => vm.EmptyViewTitle);
        bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.EmptyViewDescription);
        bindingSet.Bind(sectionNameTextView).For(v => v.Text).To(vm => vm.EmptyViewHint);
    }
    
    private void InitRecyclerView()
    {
        searchItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.search_items_recycler_view);
        searchItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        
        // The adapter starts from the view model's current collection, and the one-way Items
        // binding in DoBind pushes later changes to it.
        adapter = new SearchItemsForPurchaseOrderItemsAdapter(ViewModel.ItemsCollection);
        searchItemsRecyclerView.SetAdapter(adapter);
    }
    
    private void InitChipsItemsRecyclerView()
    {
        chipsItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.chips_items_recycler_view);
        chipsItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity(), LinearLayoutManager.Horizontal, false));
        chipItemsAdapter = new OrderItemsSearchChipItemsAdapter(ViewModel.ChipsCollection, RequireActivity());
        chipsItemsRecyclerView.SetAdapter(chipItemsAdapter);
            
        // GetDimension returns pixels as a float, and the cast truncates it, so 4.5 pixels becomes
        // 4.
        var spacingValue = (int)Resources.GetDimension(Resource.Dimension.padding_micro);
        
        chipsItemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(0, spacingValue));
    }
    
    private void OrderDetailsSearchButtonOnClick(object sender, System.EventArgs e)
    {
        PerformSearch(orderDetailsSearchInputLayout?.EditText);
    }

    /// <summary>
    /// Clears focus and hides the keyboard before searching, so the field stops editing. The view
    /// is null when the input layout or its EditText is missing, and ClearFocus is then skipped.
    /// ExecuteAsync is not awaited, so this method returns while the search may still be running.
    /// </summary>
    private void PerformSearch(View view)
    {
        view?.ClearFocus();
        HiddenKeyboard(view);
        
        ViewModel.SearchCommand.ExecuteAsync(null);
    }
}
