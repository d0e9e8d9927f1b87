/*
 * Shows an order's items in a RecyclerView, along with a sort chip that opens a popup list and a
 * floating add button. InitView finds the views and creates the adapter, and DoBind then wires
 * those fields to the view model's collection, commands and flags. Navigation requests for editing
 * an item or searching for items become child fragments, which are stacked in the order container
 * with a back-stack entry. The sort chip's rounded background is redrawn whenever the bound
 * IsSortingApplied flag changes.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Shape;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Items;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items;

public class OrderItemsFragment : SMBaseChildFragment<OrderItemsViewModel>
{
    private OrderItemsItemsAdapter? adapter;

    private TextView? orderItemsSortTextView;

    private Google.Android.Material.FloatingActionButton.FloatingActionButton orderItemsAddFAB;

    private ListPopupWindow? listPopupWindow;

    private bool _isSortingApplied;

    private View orderItemsSortContainer;

    protected override int ResourceLayoutId => Resource.Layout.layout_orderitems_fragment;

    public RecyclerView RecyclerView { get; private set; }

    protected override void ViewModelCreated()
    {
        base.ViewModelCreated();

        // Starts the fragment on the view model's Delete action; if no Delete action exists,
        // FirstOrDefault yields null and IndexOf is called with null.
        CurrentActionIndex = ViewModel.ActionsCollection.IndexOf(
            ViewModel.ActionsCollection.FirstOrDefault(action =>
                action.OrderActionType == OrderActionType.Delete));
    }

    protected override void InitView()
    {
        base.InitView();
        InitRecyclerView();
        InitSortTextView();

        orderItemsAddFAB = View.FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.orderItemsAddFAB);
        orderItemsSortContainer = View.FindViewById<View>(Resource.Id.orderItemsSortContainer);
    }

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object? navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        // Routes the base class has already dealt with are not handled a second time here.
        if (IsNavigationRouteAlreadyHandled(navigationRoute))
        {
            return;
        }

        AndroidX.Fragment.App.Fragment fragment;

        switch (navigationRoute)
        {
            case NavigationRoutes.LaborItemDetailEdit:
                fragment = new LaborItemDetailEditFragment();
                break;
            case NavigationRoutes.OrderItemDetailEdit:
                fragment = new OrderItemDetailEditFragment();
                break;
            case NavigationRoutes.SearchForItemsFragment:
                fragment = new SearchForItemsFragment();
                break;
            default:
                // Only the three routes above open a fragment from here; any other route throws.
                throw new ArgumentException($"Can't handle type of {nameof(navigationRoute)}={navigationRoute} here");
        }

        fragment.AddNavigationParam(navigationParam);

        // Add rather than Replace keeps this fragment underneath, and the back-stack entry named
        // after the fragment type lets Back pop it again.
        Activity.SupportFragmentManager.BeginTransaction()
            .Add(Resource.Id.fragmentOrderContainer, fragment)
            .AddToBackStack(fragment.GetType().Name)
            .Commit();
    }

    protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<BaseFragment<OrderItemsViewModel>, OrderItemsViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        // One-way: the sort container is hidden whenever the view model reports an empty item
        // list.
        bindingSet.Bind(orderItemsSortContainer).For(v => v.BindHidden()).To(vm => vm.IsEmpty).OneWay();

        bindingSet.Bind(adapter)
            .For(v => v.Items)
            .To(vm => vm.ItemsCollection);

        bindingSet.Bind(adapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.ItemSelectedCommand);

        // A long press on a row runs RemoveItemCommand rather than opening a menu.
        bindingSet.Bind(adapter)
            .For(v => v.LongClickCommand)
            .To(vm => vm.RemoveItemCommand);

        bindingSet.Bind(orderItemsSortTextView).For(v => v.Text).To(vm => vm.SelectedSortTitle);

        bindingSet.Bind(orderItemsAddFAB).For(v => v.BindClick()).To(vm => vm.AddNewItemCommand);
        // The add button is hidden while the view model is in read-only access mode.
        bindingSet.Bind(orderItemsAddFAB).For(v => v.BindHidden()).To(vm => vm.IsReadOnlyAccessMode);

        // Binds to the fragment's own IsSortingApplied property, so changes from the view model go
        // through its setter and redraw the chip.
        bindingSet.Bind(this).For(v => v.IsSortingApplied).To(vm => vm.IsSortingApplied).OneWay();
    }

    private void InitRecyclerView()
    {
        RecyclerView = View.FindViewById<RecyclerView>(Resource.Id.orderItemsRecyclerView);
        RecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        adapter = new OrderItemsItemsAdapter();
        RecyclerView.SetAdapter(adapter);
    }

    private void InitSortTextView()
    {
        orderItemsSortTextView = View.FindViewById<TextView>(Resource.Id.orderItemsSortTextView)!;

        // Draws the unsorted look, gray with a border, up front; this must run after the text view
        // is found because BuildShapeDrawable reads its Context.
        BuildShapeDrawable(Resource.Color.gray_, hasBorder: true);

        InitChangeStatusTextViewPopup();
    }

    public bool IsSortingApplied
    {
        get => _isSortingApplied;
        set
        {
            // Because the field starts false, an initial bound value of false causes no redraw and
            // relies on the drawable set in InitSortTextView.
            if (_isSortingApplied == value)
            {
                return;
            }

            _isSortingApplied = value;

            // Sorted gives dark navy with no border; unsorted gives gray with a light-gray border.
            int color = _isSortingApplied
                ? Resource.Color.darkNavyBlue_
                : Resource.Color.gray_;

            BuildShapeDrawable(color, !_isSortingApplied);
        }
    }

    private void BuildShapeDrawable(int color, bool hasBorder)
    {
        // GetDimension returns the resource in pixels, and that radius is applied to all four
        // rounded corners.
        float cornerRadius = Resources.GetDimension(Resource.Dimension.smallNormal);

        var shapeDrawable = new MaterialShapeDrawable(
            new ShapeAppearanceModel()
                .ToBuilder()
                .SetAllCorners(
                    CornerFamily.Rounded,
                    cornerRadius)
                .Build());

        shapeDrawable.FillColor = ContextCompat.GetColorStateList(orderItemsSortTextView?.Context!, color);

        if (hasBorder)
        {
            // The stroke width is in pixels, so the border is one pixel wide at any screen
            // density.
            shapeDrawable.StrokeWidth = 1;
            shapeDrawable.StrokeColor = ContextCompat.GetColorStateList(orderItemsSortTextView?.Context!, Resource.Color.lightGray);
        }

        ViewCompat.SetBackground(orderItemsSortTextView!, shapeDrawable);
    }

    private void InitChangeStatusTextViewPopup()
    {
        // Popup rows are the SortItems titles in their original order, so a clicked position maps
        // straight back to a sort item.
        var adapter = new ArrayAdapter(
            RequireActivity(),
            Resource.Layout.simple_spinner_dropdown_layout_item_with_padding,
            ViewModel.SortItems.Select(item => item.Title).ToList());

        var popupWidth = Resources.GetDimensionPixelSize(Resource.Dimension.mediumMega);

        listPopupWindow = new ListPopupWindow(orderItemsSortTextView!.Context!);
        listPopupWindow.AnchorView = orderItemsSortTextView;
        listPopupWindow.Width = popupWidth;
        listPopupWindow.SetAdapter(adapter);
        listPopupWindow.ItemClick += (sender, args) =>
        {
            // For example, a click on the second row passes SortItems.ElementAt(1); the popup is
            // dismissed without waiting for the command to finish.
            ViewModel.SortOrderChanged.ExecuteAsync(ViewModel.SortItems.ElementAt(args.Position));
            listPopupWindow.Dismiss();
        };

        // A tap on the sort chip shows the popup anchored beneath it at the fixed width.
        orderItemsSortTextView!.AddClickHandler(() => listPopupWindow.Show());
    }
}
