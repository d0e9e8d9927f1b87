/*
 * Shows the inventory of warehouses for an order item, with a toolbar title and an empty-state
 * panel, all bound to OrderWarehousesInventoryViewModel. InitView finds the views and creates the
 * adapter with no items, and DoBind supplies the items, title, long-press menu command,
 * empty-state texts and empty-state visibility. Back navigation works two ways. A GoBack request
 * from the view model pops the parent back stack when it has entries, hides the keyboard and then
 * runs the view model's go-back command. The toolbar's navigation button only pops the back stack.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;
using Mobile.Core.Mvvm.Common.Commands;
using static Mobile.Core.Mvvm.Droid.Bindings.Extensions.TargetBindingExtensions;
using Mobile.Core.Mvvm.Common.Collections;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

public class OrderWarehousesInventoryFragment : SMBaseBaseFragment<OrderWarehousesInventoryViewModel>
{
    protected override int ResourceLayoutId => Resource.Layout.fragment_order_warehouses_inventory;
    protected override int ToolbarId => Resource.Id.toolbar_order_warehouses_inventory;

    protected override bool HasOptionsMenu => false;
    protected override bool ShowTitleOnToolbar => false;

    private TextView toolbarTitleTextView;
    private RecyclerView warehousesRecyclerView;
    private OrderWarehouseInventoryAdapter adapter;

    private ConstraintLayout emptyView;
    private TextView emptyViewTitleTextView;
    private TextView emptyViewDescriptionTextView;

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        // Only GoBack is handled here; every other route is left to the base class.
        if (navigationRoute == NavigationRoutes.GoBack)
        {
            // The pop happens only when the parent stack has entries, and it runs synchronously;
            // if it destroys this fragment's view, the null check in ExecuteGoBackCommand skips
            // the command.
            if (ParentFragmentManager.BackStackEntryCount > 0)
                ParentFragmentManager.PopBackStackImmediate();

            ExecuteGoBackCommand();
        }
    }

    public virtual void ExecuteGoBackCommand()
    {
        // Both View and ViewModel are needed below, for the keyboard and the posted runnable, so
        // either being null stops the method.
        if (View is null || ViewModel is null)
            return;

        HiddenKeyboard(View);

        // The command runs on the view's message queue after the keyboard hide request.
        // TimeSpan.FromMilliseconds(100).Milliseconds is the millisecond component, 100, but a
        // value of 1500 would give only 500.
        View.PostDelayed(new Java.Lang.Runnable(() =>
        {
            ViewModel.GoBackCommand.Execute(null);
        }), TimeSpan.FromMilliseconds(100).Milliseconds);
    }

    /// <summary>
    /// Unlike a GoBack request, this only pops the parent back stack and does not run the view
    /// model's GoBackCommand.
    /// </summary>
    protected override void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        if (ParentFragmentManager.BackStackEntryCount > 0)
            ParentFragmentManager.PopBackStackImmediate();
    }

    protected override void InitView()
    {
        base.InitView();
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_order_warehouses_inventory_title);
        InitRecyclerView();
        InitEmptyView();
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderWarehousesInventoryViewModel>, OrderWarehousesInventoryViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet
            .Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title)
            .OneWay();

        bindingSet.Bind(adapter)
            .For(v => v.Items)
            .To(vm => vm.ItemsCollection)
            .OneWay();

        bindingSet.Bind(adapter)
            .For(v => v.LongClickCommand)
            .To(vm => vm.ShowKebabMenuCommand);

        // The empty panel is visible exactly while IsEmpty is true.
        bindingSet
            .Bind(emptyView)
            .For(v => v.BindVisible())
            .To(vm => vm.IsEmpty);

        bindingSet
            .Bind(emptyViewTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.EmptyViewTitle);

        bindingSet
            .Bind(emptyViewDescriptionTextView)
            .For(v => v.Text)
            .To(vm => vm.EmptyViewDescription);
    }

    private void InitRecyclerView()
    {
        warehousesRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.recycler_order_warehouses_inventory);
        warehousesRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        // The adapter starts with no items; its contents come only from the Items binding in
        // DoBind, so the list stays blank until that binding is applied.
        adapter = new OrderWarehouseInventoryAdapter(null);
        warehousesRecyclerView.SetAdapter(adapter);
    }

    private void InitEmptyView()
    {
        emptyView = View.FindViewById<ConstraintLayout>(Resource.Id.order_warehouses_inventory_empty);
        emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.order_warehouses_inventory_empty_title);
        emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.order_warehouses_inventory_empty_description);
    }
}
