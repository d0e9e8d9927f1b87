/*
 * Shows a closable screen that lists an order's systems. It looks up the layout's views and feeds
 * the view model's ItemsCollection into a RecyclerView through an adapter. It binds the title,
 * hint text, long-press handling and empty-state texts to the view model. An IsEmpty flag swaps
 * the list and info card for an empty-state panel. An EditOrderSystem navigation request opens an
 * editor fragment.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.FloatingActionButton;

using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;

using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;

using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Systems;

public class OrderClientSystemsFragment : SMBaseClosableFragment<OrderClientSystemsViewModel>
{
    protected override int ResourceLayoutId => Resource.Layout.fragment_order_client_systems;
    
    private TextView toolbarTitleTextView;
    
    private TextView infoTextView;

    private RecyclerView systemsRecyclerView;

    private OrderSystemsItemsAdapter adapter;
    
    // Empty
    private ConstraintLayout emptyView;

    private TextView emptyViewTitleTextView;

    private TextView emptyViewDescriptionTextView;
        
    // Card
    private CardView infoCardView;
    
    /// <summary>
    /// Lets the base class react first, then handles EditOrderSystem by opening a new
    /// CreateOrEditOrderSystemFragment with the same navigation parameter; other routes get only
    /// the base call.
    /// </summary>
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);
        
        switch (navigationRoute)
        {
            case NavigationRoutes.EditOrderSystem:
                CreateOrEditOrderSystemFragment fragment = new CreateOrEditOrderSystemFragment();

                NavigateToClosableFragment(fragment, navigationParam);
                break;
        }
    }
    
    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderClientSystemsViewModel>, OrderClientSystemsViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
        
        bindingSet.Bind(infoTextView).For(v => v.Text).To(vm => vm.HintText);
        
        // Items is bound one way, so changes to ItemsCollection reach the adapter but the adapter
        // never writes back to the view model.
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        
        bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.LongPressCommand);

        // The three IsEmpty bindings work together: when IsEmpty is true the list and info card
        // are hidden and the empty panel is shown, and when it is false the reverse happens, so
        // only one of the two states is on screen.
        bindingSet.Bind(systemsRecyclerView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);
        
        bindingSet.Bind(infoCardView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);

        bindingSet.Bind(emptyView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);
            
        bindingSet.Bind(emptyViewTitleTextView).For(v => v.Text).To(vm => vm.EmptyViewTitle);
            
        bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.EmptyViewDescription);
    }

    /// <summary>
    /// The Init steps assign the view fields from the inflated View; InitSystemsRecyclerView reads
    /// ViewModel.ItemsCollection, so the view model must already exist when this runs.
    /// </summary>
    protected override void InitView()
    {
        base.InitView();
        
        InitToolbarContent();

        InitInfoViews();
        
        InitSystemsRecyclerView();
        
        InitEmptyView();
    }

    private void InitInfoViews()
    {
        infoTextView = View.FindViewById<TextView>(Resource.Id.orderReportInfoTextView);
        infoCardView = View.FindViewById<CardView>(Resource.Id.infoCardView);
    }
    
    private void InitSystemsRecyclerView()
    {
        systemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.systemsRecyclerView);
        systemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity())); 
        // The adapter starts with the current ItemsCollection; the Items binding in DoBind keeps
        // it in step afterwards.
        adapter = new OrderSystemsItemsAdapter(ViewModel.ItemsCollection);
        systemsRecyclerView.SetAdapter(adapter);

        // GetDimension returns the md_spacing size in pixels as a float, and the cast drops the
        // fraction, so 16.5 becomes 16; both gaps use this same value.
        var verticalSpacingDp = (int)Resources.GetDimension(Resource.Dimension.md_spacing);
        var horizontalSpacingDp = (int)Resources.GetDimension(Resource.Dimension.md_spacing);

        systemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(horizontalSpacingDp, verticalSpacingDp));
    }
    
    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbarTitleTextView);
    }
    
    private void InitEmptyView()
    {
        // The empty panel and its two text views are bound to IsEmpty and the empty-view texts in
        // DoBind.
        emptyView = View.FindViewById<ConstraintLayout>(Resource.Id.emptyConstraintLayout);

        emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.emptyViewTitleTextView);

        emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.emptyViewDescriptionTextView);
    }
}
