/*
 * Builds the shared Android screen for editing a purchase order and connects it to a
 * BasePurchaseOrderViewModel. InitView looks up the toolbar title, four dropdowns, the photo and
 * summary buttons, the items list and the footer in the inflated layout, and stores each in a
 * field. DoBind then connects those fields to view-model text, visibility flags, collections and
 * commands, so it depends on InitView having assigned them first. Navigation requests from the
 * view model arrive in OnNavigateRequested, which either opens a child fragment or pops the back
 * stack down to the item-edit screen.
 */
using System.Linq.Expressions;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Adapters.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder.Abstract;

/// <summary>
/// The constraint to BasePurchaseOrderViewModel is what lets the lambdas in DoBind reach the
/// dropdowns, totals and commands without casts.
/// </summary>
public abstract class
    BasePurchaseOrderFragment<TViewModel> : SMBaseClosableFragment<TViewModel> where TViewModel : BasePurchaseOrderViewModel
{
    #region Private Fields

    private TextView? toolbarTitleTextView;


    /// <summary>
    /// Vendor fields are protected, unlike the other dropdowns, so subclasses can work with the
    /// vendor input directly.
    /// </summary>
    protected TextInputLayout? vendorInputLayout;
    protected AutoCompleteTextView? vendorDropdownTextView;
    /// <summary>
    /// Taken from the dropdown text view in InitDropDowns rather than created here. DoBind drives
    /// its Items and SelectionChangedCommand.
    /// </summary>
    private DropdownItemsAdapter? vendorDropdownItemsAdapter;

    private TextInputLayout? departmentInputLayout;
    private AutoCompleteTextView? departmentDropdownTextView;
    private DropdownItemsAdapter? departmentDropdownItemsAdapter;

    private TextInputLayout? warehouseInputLayout;
    private AutoCompleteTextView? warehouseDropdownTextView;
    private DropdownItemsAdapter? warehouseDropdownItemsAdapter;

    private TextInputLayout? poStatusInputLayout;
    private AutoCompleteTextView? poStatusDropdownTextView;
    private DropdownItemsAdapter? poStatusDropdownItemsAdapter;

    private LinearLayout? addButtonsLayout;
    private LinearLayout? addPhotoLayout;
    private TextView? addPhotoTextView;
    private TextView? addSummaryTextView;

    private LinearLayout? addSummaryLayout;
    private ImageView? addPhotoImageView;
    private ImageView? addSummaryImageView;

    private ConstraintLayout? linkedItemsRootLayout;
    private TextView? itemsToOrderTextView;
    private ImageButton? addImageButton;
    private ImageView? emptyItemsImageView;
    private TextView? noItemsTextView;
    private RecyclerView? itemsRecyclerView;
    private PoDetailFeedItemsAdapter? adapter;

    private TextView? totalTitleTextView;
    private TextView? totalTextView;
    private Button? requestPoButton;

    #endregion

    #region Protected Methods

    /// <summary>
    /// The base handler runs first, then four purchase-order routes are handled here and any other
    /// route is left to the base. Each opening route creates a new fragment instance and passes
    /// navigationParam through unchanged.
    /// </summary>
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object? navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        switch (navigationRoute)
        {
            case NavigationRoutes.OpenSearchItemsForPurchaseOrder:
                NavigateToClosableFragment(new SearchItemsForPurchaseOrderFragment(), navigationParam);
                break;

            case NavigationRoutes.CloseSearchItemsForPurchaseOrder:
                // This route opens nothing. It pops fragments until the item-detail edit screen is
                // on top again.
                CloseToOrderItemDetailEditFragment();
                break;

            case NavigationRoutes.PreviewPhoto:
                NavigateToClosableFragment(new PreviewPurchaseOrderPhotoFragment(), navigationParam);
                break;

            case NavigationRoutes.EditPurchaseOrderItem:
                NavigateToClosableFragment(new EditPurchaseOrderItemFragment(), navigationParam);
                break;
        }
    }

    /// <summary>
    /// Toolbar lookup runs before content lookup. Every step calls FindViewById on View with a
    /// null-forgiving operator, so this must run only once the fragment's view exists.
    /// </summary>
    protected override void InitView()
    {
        base.InitView();
        InitToolbarContent();
        InitViewContent();
    }

    /// <summary>
    /// Binds the fields found in InitView, so any field still null here (layout id missing, or
    /// InitView not yet run) produces a binding against null.
    /// </summary>
    protected override void DoBind(
        BaseBindingDescriptionSet<BaseFragment<TViewModel>, TViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        // Vendor Dropdown
        bindingSet.Bind(vendorInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.VendorDropdownTitle);

        // Only the vendor and department inputs get the RequiredHint placeholder. The warehouse
        // and status inputs get a hint but no placeholder.
        bindingSet.Bind(vendorInputLayout)
            .For(v => v.PlaceholderText)
            .To(vm => vm.RequiredHint);

        // TwoWay keeps the typed or picked text and SelectedOption in step in both directions.
        // EditText! assumes the TextInputLayout wraps an edit text.
        bindingSet.Bind(vendorInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.VendorsDropdown!.SelectedOption)
            .TwoWay();

        // OneWay: the adapter's items follow VendorsDropdown, and nothing the adapter does is
        // written back to it.
        bindingSet.Bind(vendorDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.VendorsDropdown!)
            .OneWay();

        bindingSet.Bind(vendorDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.VendorsDropdown!.SelectionChangedCommand);

        // Department Dropdown
        bindingSet.Bind(departmentInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.DepartmentDropdownTitle);

        bindingSet.Bind(departmentInputLayout)
            .For(v => v.PlaceholderText)
            .To(vm => vm.RequiredHint);

        bindingSet.Bind(departmentInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.DepartmentsDropdown!.SelectedOption)
            .TwoWay();

        bindingSet.Bind(departmentDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.DepartmentsDropdown!)
            .OneWay();

        bindingSet.Bind(departmentDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.DepartmentsDropdown!.SelectionChangedCommand);

        // Warehouse Dropdown
        bindingSet.Bind(warehouseInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.WarehouseDropdownTitle);

        bindingSet.Bind(warehouseInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.WarehouseDropdown!.SelectedOption)
            .TwoWay();

        bindingSet.Bind(warehouseDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.WarehouseDropdown!)
            .OneWay();

        bindingSet.Bind(warehouseDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.WarehouseDropdown!.SelectionChangedCommand);

        // PoStatus Dropdown
        bindingSet.Bind(poStatusInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.PoStatusDropdownTitle);

        bindingSet.Bind(poStatusInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.PoStatusDropdown!.SelectedOption)
            .TwoWay();

        bindingSet.Bind(poStatusDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.PoStatusDropdown!)
            .OneWay();

        bindingSet.Bind(poStatusDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.PoStatusDropdown!.SelectionChangedCommand);

        // Add Buttons
        bindingSet.Bind(addPhotoTextView)
            .For(v => v.Text)
            .To(vm => vm.AddPhotoText);

        // Tapping the photo row always runs AddOrPreviewPhotoCommand. The view model decides
        // whether that adds a photo or previews one, which leads to the PreviewPhoto route handled
        // above.
        bindingSet.Bind(addPhotoLayout)
            .For(v => v.BindClick())
            .To(vm => vm.AddOrPreviewPhotoCommand);

        bindingSet.Bind(addPhotoImageView)
            .For(v => v.BindVisible())
            .To(vm => vm.HasPhoto);

        bindingSet.Bind(addSummaryTextView)
            .For(v => v.Text)
            .To(vm => vm.AddSummaryText);

        bindingSet.Bind(addSummaryLayout)
            .For(v => v.BindClick())
            .To(vm => vm.AddSummaryCommand);

        bindingSet.Bind(addSummaryImageView)
            .For(v => v.BindVisible())
            .To(vm => vm.HasSummary);

        // Order Section
        bindingSet.Bind(itemsToOrderTextView)
            .For(v => v.Text)
            .To(vm => vm.ItemsTitle);

        bindingSet.Bind(addImageButton)
            .For(v => v.BindClick())
            .To(vm => vm.AddItemCommand);

        bindingSet.Bind(noItemsTextView)
            .For(v => v.Text)
            .To(vm => vm.NoItemsTitle);

        // The empty-state image and text follow IsEmpty while the list follows IsNotEmpty. Each
        // view's visibility comes from its own flag, so what shows depends on the values the view
        // model keeps in those two properties.
        bindingSet.Bind(emptyItemsImageView)
            .For(v => v.BindVisible())
            .To(vm => vm.IsEmpty);

        bindingSet.Bind(noItemsTextView)
            .For(v => v.BindVisible())
            .To(vm => vm.IsEmpty);

        bindingSet.Bind(itemsRecyclerView)
            .For(v => v.BindVisible())
            .To(vm => vm.IsNotEmpty);

        // adapter is only assigned in InitRecyclerView, so the null-forgiving operator relies on
        // InitView having run before binding.
        bindingSet.Bind(adapter!)
            .For(v => v.Items)
            .To(vm => vm.ItemsCollection)
            .OneWay();

        // A tap on a row goes to ItemSelectedCommand, while a long click at the next binding goes
        // to RemoveItemCommand.
        bindingSet.Bind(adapter!)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.ItemSelectedCommand);

        bindingSet.Bind(adapter!)
            .For(v => v.LongClickCommand)
            .To(vm => vm.RemoveItemCommand);

        // Footer Section
        bindingSet.Bind(totalTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.TotalAmountTitle);

        bindingSet.Bind(totalTextView)
            .For(v => v.Text)
            .To(vm => vm.TotalAmount);

        bindingSet.Bind(requestPoButton)
            .For(v => v.Text)
            .To(vm => vm.SaveButtonTitle);

        bindingSet.Bind(requestPoButton)
            .For(v => v.BindClick())
            .To(vm => vm.SavePoCommand);
    }

    #endregion

    #region Private Methods

    private void InitToolbarContent()
    {
        toolbarTitleTextView = View!.FindViewById<TextView>(Resource.Id.creationToolbarTitleTextView);
    }

    private void InitViewContent()
    {
        InitDropDowns();
        InitAddButtonsLayout();
        InitLinkedItemsRootLayout();
        InitFooter();
    }

    /// <summary>
    /// A LinearLayoutManager with no orientation given lays rows out as a vertical list. The
    /// adapter is built from ViewModel.ItemsCollection, so ViewModel must be non-null here, and
    /// DoBind later binds the same collection to it again.
    /// </summary>
    private void InitRecyclerView()
    {
        itemsRecyclerView = View!.FindViewById<RecyclerView>(Resource.Id.orderItemsRecyclerView);
        itemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        adapter = new PoDetailFeedItemsAdapter(ViewModel!.ItemsCollection);
        itemsRecyclerView.SetAdapter(adapter);
    }

    /// <summary>
    /// The header, add button and empty-state views are looked up before the recycler view, which
    /// is set up last through InitRecyclerView.
    /// </summary>
    private void InitLinkedItemsRootLayout()
    {
        linkedItemsRootLayout = View!.FindViewById<ConstraintLayout>(Resource.Id.linkedItemsRootLayout);
        itemsToOrderTextView = View.FindViewById<TextView>(Resource.Id.itemsToOrderTextView);
        addImageButton = View.FindViewById<ImageButton>(Resource.Id.addImageButton);
        emptyItemsImageView = View.FindViewById<ImageView>(Resource.Id.emptyItemsImageView);
        noItemsTextView = View.FindViewById<TextView>(Resource.Id.noItemsTextView);

        InitRecyclerView();
    }

    private void InitAddButtonsLayout()
    {
        addButtonsLayout = View!.FindViewById<LinearLayout>(Resource.Id.addOrderButtonLayout);
        addPhotoTextView = View.FindViewById<TextView>(Resource.Id.addPhotoTextView);
        addSummaryTextView = View.FindViewById<TextView>(Resource.Id.addSummaryTextView);

        addPhotoImageView = View.FindViewById<ImageView>(Resource.Id.addPhotoImageView);
        addSummaryImageView = View.FindViewById<ImageView>(Resource.Id.addSummaryImageView);

        addPhotoLayout = View.FindViewById<LinearLayout>(Resource.Id.addPhotoLayout);
        addSummaryLayout = View.FindViewById<LinearLayout>(Resource.Id.addSummaryLayout);
    }

    private void InitDropDowns()
    {
        // Vendor Dropdown
        vendorInputLayout = View!.FindViewById<TextInputLayout>(Resource.Id.vendorInputLayout);

        vendorDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.vendorDropdownTextView);
        // GetDropdownItemsAdapter is an extension on the text view. The null-forgiving operator
        // assumes the layout contains this id.
        vendorDropdownItemsAdapter = vendorDropdownTextView!.GetDropdownItemsAdapter();

        // Department Dropdown
        departmentInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.departmentInputLayout);

        departmentDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.departmentDropdownTextView);
        departmentDropdownItemsAdapter = departmentDropdownTextView!.GetDropdownItemsAdapter();

        // Warehouse Dropdown
        warehouseInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.warehouseInputLayout);

        warehouseDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.warehouseDropdownTextView);

        // Same lookup-then-adapter pattern as the vendor and department dropdowns. All four
        // dropdowns share one adapter type and differ only in their ids and bound properties.
        warehouseDropdownItemsAdapter = warehouseDropdownTextView!.GetDropdownItemsAdapter();

        // PoStatus Dropdown
        poStatusInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.poStatusInputLayout);

        poStatusDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.poStatusDropdownTextView);
        poStatusDropdownItemsAdapter = poStatusDropdownTextView!.GetDropdownItemsAdapter();
    }

    private void InitFooter()
    {
        totalTitleTextView = View!.FindViewById<TextView>(Resource.Id.totalTitleTextView);
        totalTextView = View.FindViewById<TextView>(Resource.Id.totalTextView);
        // The button label and click come from SaveButtonTitle and SavePoCommand in DoBind.
        requestPoButton = View.FindViewById<Button>(Resource.Id.requestPoButton);
    }

    /// <summary>
    /// Works on the activity-wide fragment manager through MainActivity.Instance, not on this
    /// fragment's own manager, which lets it be static. It walks the fragment list from the last
    /// index down, popping one back-stack entry per fragment that is not the edit screen. Example:
    /// with four fragments where index 1 is the edit screen, i=3 pops, i=2 pops, and at i=1 it
    /// returns. If no fragment matches, the loop pops once per fragment counted at the start.
    /// </summary>
    private static void CloseToOrderItemDetailEditFragment()
    {
        for (int i = MainActivity.Instance!.SupportFragmentManager.Fragments.Count - 1; i >= 0; i--)
        {
            // Property pattern: matches a fragment that owns a binding context whose
            // BindingContext is an OrderItemDetailEditViewModel. Reaching that fragment stops the
            // loop without popping it.
            if (MainActivity.Instance.SupportFragmentManager.Fragments[i] is IBindingContextOwner
                {
                    BindingContext: OrderItemDetailEditViewModel
                })
            {
                return;
            }

            // The immediate pop runs synchronously, so the fragment list has shrunk before the
            // next index is read.
            MainActivity.Instance.SupportFragmentManager.PopBackStackImmediate();
        }
    }

    #endregion
}
