/*
 * Shows an order's systems as a child screen. The list comes from the view model's ItemsCollection
 * through an adapter, and selection and long-press are forwarded to view model commands. A
 * floating button runs CreateSystemCommand, and in read-only access mode both that button and the
 * info note are hidden. Navigation requests open either the client systems list or the system
 * editor as closable fragments, unless the route is already handled. Once the view model is
 * created, the current action index is set to the AddSystem action.
 */
using System.Linq;

using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.FloatingActionButton;

using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;

using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Systems;

public class OrderSystemsFragment : SMBaseChildFragment<OrderSystemsViewModel>
{
    protected override int ResourceLayoutId => Resource.Layout.fragment_order_systems_content;
    
    private TextView infoTextView;
    
    private RecyclerView systemsRecyclerView;
    
    private OrderSystemsItemsAdapter adapter;

    private FloatingActionButton addSystemFabButton;

    // Empty
    private ConstraintLayout emptyView;
    
    private TextView emptyViewTitleTextView;
    
    private TextView emptyViewDescriptionTextView;

    private View infoNoteLayout;

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        // Returns early when IsNavigationRouteAlreadyHandled reports the route, so the switch
        // below only runs for routes that are not yet handled.
        if (IsNavigationRouteAlreadyHandled(navigationRoute))
        {
            return;
        }
        
        switch (navigationRoute)
        {
            // OpenOrderSystemsList and EditOrderSystem each push a new closable fragment and pass
            // navigationParam through unchanged; other routes do nothing here.
            case NavigationRoutes.OpenOrderSystemsList:
                var fragment = new OrderClientSystemsFragment();

                NavigateToClosableFragment(fragment, navigationParam);
                break;
            case NavigationRoutes.EditOrderSystem:
                var editSystemFragment = new CreateOrEditOrderSystemFragment();

                NavigateToClosableFragment(editSystemFragment, navigationParam);
                break;
        }
    }

    protected override void ViewModelCreated()
    {
        base.ViewModelCreated();

        // Finds the first action whose type is AddSystem and stores its position in
        // ActionsCollection as CurrentActionIndex.
        CurrentActionIndex = ViewModel.ActionsCollection.IndexOf(ViewModel.ActionsCollection.FirstOrDefault(action =>
            action.OrderActionType == OrderActionType.AddSystem));
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderSystemsViewModel>, OrderSystemsViewModel> bindingSet)
    {
        base.DoBind(bindingSet);
        
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        
        // Unlike the client systems screen, this list also forwards selection changes to
        // ItemSelectedCommand.
        bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        
        bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.LongPressCommand);
        
        bindingSet.Bind(addSystemFabButton).For(v => v.BindClick()).To(vm => vm.CreateSystemCommand);
        
        // In read-only mode the add button is hidden, so CreateSystemCommand cannot be started
        // from it, and the info note is hidden along with it.
        bindingSet.Bind(addSystemFabButton).For(v => v.BindHidden()).To(vm => vm.IsReadOnlyAccessMode);
        
        bindingSet.Bind(infoNoteLayout).For(v => v.BindHidden()).To(vm => vm.IsReadOnlyAccessMode);
    }
    
    protected override void InitView()
    {
        base.InitView();
        
        InitHintTextView();
        
        InitSystemsRecyclerView();
        
        InitActionFabButton();
    }

    private void InitHintTextView()
    {
        infoNoteLayout = View.FindViewById<CardView>(Resource.Id.infoCardView);
        // The text view is looked up inside the info card rather than the whole view, so the id
        // lookup is limited to that card.
        infoTextView = infoNoteLayout.FindViewById<TextView>(Resource.Id.orderReportInfoTextView);
        // GetColor resolves the link color resource to an ARGB color int for the current context,
        // so the variable holds the color itself rather than a resource id.
        var linkTextColorResId = ContextCompat.GetColor(RequireContext(), Resource.Color.link);
        
        // The hint text is applied once here, with links in that color, instead of through DoBind,
        // so it shows HintText as it is when the view is initialized.
        infoTextView.AddLinkedText(ViewModel.HintText, new Color(linkTextColorResId));
    }
    
    private void InitSystemsRecyclerView()
    {
        systemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.systemsRecyclerView);
        systemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity())); 
        adapter = new OrderSystemsItemsAdapter(ViewModel.ItemsCollection);
        systemsRecyclerView.SetAdapter(adapter);

        // GetDimension gives pixels as a float, and the cast truncates it; both spacings come from
        // md_spacing.
        var verticalSpacingDp = (int)Resources.GetDimension(Resource.Dimension.md_spacing);
        var horizontalSpacingDp = (int)Resources.GetDimension(Resource.Dimension.md_spacing);

        systemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(horizontalSpacingDp, verticalSpacingDp));
    }

    private void InitActionFabButton()
    {
        // The button's click and visibility are wired to the view model in DoBind.
        addSystemFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.addFabButton);
    }
}
