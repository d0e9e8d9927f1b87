/*
 * Shows the settings list screen. InitView finds the toolbar title and builds the recycler view
 * with its adapter and spacing. DoBind then ties these to the view model's title, items and
 * selection command, so it needs the fields InitView sets. A selection can raise a navigation
 * request, which OnNavigateRequested receives. Only the home layout route opens a new page, as a
 * closable fragment. A toolbar back tap goes through MainActivity.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Settings;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Settings;

/// <summary>
/// Settings list page; picking an item runs ItemSelectedCommand, which may route on to the home
/// layout choice.
/// </summary>
public class SettingsFragment : SMBaseBaseFragment<SettingsViewModel>
{
    private TextView toolbarTitleTextView;

    /// <summary>
    /// Created once in InitRecyclerView. Its Items and SelectionChangedCommand are set only through
    /// the bindings in DoBind.
    /// </summary>
    private SettingItemsAdapter adapter;
    
    protected override int ResourceLayoutId => Resource.Layout.fragment_settings;
    protected override int ToolbarId => Resource.Id.global_toolbar__toolbar;
    protected override bool HasOptionsMenu => false;
    protected override bool ShowTitleOnToolbar => false;

    protected override void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        base.OnToolbarNavigationClick(sender, e);
        
        // Going back is left to the activity singleton, after the base handler has run.
        MainActivity.Instance.GoBack();
    }

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        // Only the home layout route is handled here; the base class gets every route first.
        if (navigationRoute == NavigationRoutes.SettingsHomeLayoutOptionsRoute)
        {
            var fragment = new SettingsHomeViewLayoutFragment();
            // navigationParam is passed to the new fragment unchanged, so whatever the view model
            // sent with the route reaches it.
            NavigateToClosableFragment(
                fragment,
                navigationParam);
        }
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<SettingsViewModel>, SettingsViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title); 
        
        // One-way binding, so the adapter shows the view model's items and never writes back to
        // them.
        bindingSet.Bind(adapter)
            .For(v => v.Items)
            .To(vm => vm.ItemsCollection).OneWay();
        
        // A tapped row runs ItemSelectedCommand. Any navigation it triggers comes back through
        // OnNavigateRequested.
        bindingSet.Bind(adapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.ItemSelectedCommand);
    }
    
    protected override void InitView()
    {
        base.InitView();

        InitToolbarContent();
        InitRecyclerView();
    }

    private void InitToolbarContent()
    {
        // The title is a TextView, although its id says logo image view.
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.generic_toolbar__logo_image_view);
    }

    private void InitRecyclerView()
    {
        var recyclerView = View.FindViewById<RecyclerView>(Resource.Id.fragment_settings__recycler_view);
        // With no orientation given, the list lays out vertically.
        recyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        
        // Adapter.
        adapter = new SettingItemsAdapter(null);
        // Built with no items; the one-way binding fills it from ItemsCollection once DoBind runs.
        recyclerView.SetAdapter(adapter);
        
        // Bottom padding setup.
        var bottomPadding = (int) Resources!.GetDimension(Resource.Dimension.PriceLeftRightMargin);
        // GetDimension returns pixels as a float, and the cast drops the fraction, so 12.7 becomes
        // 12.
        var topPadding = (int) Resources!.GetDimension(Resource.Dimension.PriceTopMarginWithBrand);
        
        // The top value is passed first and the bottom value second.
        recyclerView.AddItemDecoration(new SpacesItemDecoration(topPadding, bottomPadding));
    }
}
