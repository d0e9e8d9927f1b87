/*
 * Lets the user edit one order item's details on Android. It looks up the widgets in the item
 * detail layout and sets up decimal formatting for the quantity and price fields. It binds those
 * widgets to the view model's strings, values, visibility flags and commands, and opens child
 * fragments for the navigation routes it handles. The Init methods fill the widget fields that
 * DoBind then reads, so they have to run before binding. A PO-unlinked interaction from the view
 * model reaches OnPoUnlinked through the PoUnlinkedInteraction setter, which shows a snackbar with
 * an action button.
 */
using System;
using System.Linq.Expressions;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Sax;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.AppBar;
using Google.Android.Material.Button;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Core.ViewModels.ViewInteractions;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;
using Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

/// <summary>
/// Generic over the edit view model, so any OrderItemDetailEditViewModel subtype can drive the same
/// layout and bindings.
/// </summary>
public abstract class BaseItemDetailEditFragment<T> : BaseOrderItemDetailEditFragment<T> 
    where T : OrderItemDetailEditViewModel
{
    
    // region Interactions
    private IViewInteraction<PoUnlinkedSnackbarInfo> _poUnlinkedInteraction;
    /// <summary>
    /// Bound to the view model's interaction in BindPurchaseOrderLinkToLayout, so the binding
    /// writes to this setter. Null clears the subscription.
    /// </summary>
    public IViewInteraction<PoUnlinkedSnackbarInfo> PoUnlinkedInteraction
    {
        get => _poUnlinkedInteraction;
        set
        {
            // Detaching from the previous interaction first keeps a replaced or re-bound
            // interaction from calling OnPoUnlinked twice. It also stops the old interaction from
            // holding a reference to this fragment.
            if (_poUnlinkedInteraction != null)
                _poUnlinkedInteraction.Requested -= OnPoUnlinked;

            _poUnlinkedInteraction = value;

            if (_poUnlinkedInteraction != null)
                _poUnlinkedInteraction.Requested += OnPoUnlinked;
        }
    }
    
    
    #region widgets
    
    // widgets
    private TextInputLayout orderWarehouseInputLayout;
    private AutoCompleteTextView orderWarehouseDropdownTextView;
    private DropdownItemsAdapter orderWarehouseDropdownItemsAdapter;
    private TextInputLayout orderQuantityInputLayout;
    private MaterialButton viewWarehouseInventoryButton;
    
    
    // po layout
    private LinearLayout purchaseOrderLinkToLayout;
    private TextView purchaseOrderTitleTextView;
    private TextView purchaseOrderDescriptionTextView;
    private Button linkToPurchaseOrderButton;
    
    // info note layout
    private View infoNoteLayout;
    private TextView infoTextView;
    
    // po linked layout
    private LinearLayout purchaseOrderLinkedLayout;
    private TextView purchaseOrderLinkedTitleTextView;
    private TextView purchaseOrderLinkedDescriptionTextView;
    private Button viewLinkedPurchaseOrderButton;
    
    /// <summary>
    /// Wraps the quantity edit text and is bound two-way to QtyValue through its Number property.
    /// </summary>
    protected SmEditTextDecimalFormatController QtyController;
    #endregion
    
    
    #region Overrides
    
    protected override int ResourceLayoutId => Resource.Layout.fragment_item_detail_edit;

    
    
    /// <summary>
    /// Detaches the PO-unlinked handler when layout events are torn down. The field keeps its
    /// value, so a later set through the property removes the handler again, which C# events allow
    /// without error.
    /// </summary>
    protected override void UnsubscribeForLayoutEvents()
    {
        base.UnsubscribeForLayoutEvents();
        
        if (_poUnlinkedInteraction != null)
            _poUnlinkedInteraction.Requested -= OnPoUnlinked;
    }

    /// <summary>
    /// The banner container id is stored on the view model before the base method runs, so it is
    /// already set when the base logic executes.
    /// </summary>
    protected override void ViewModelCreated()
    {   
        // map the Error Banner Container View
        ViewModel.ErrorBannerContainerIdentifier = Resource.Id.errorMessagesBannerContainer;
        base.ViewModelCreated();
    }

    /// <summary>
    /// The base handles the route first. Routes not listed below get no extra handling here.
    /// </summary>
    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null!)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);
        
        switch (navigationRoute)
        {
            // The warehouse inventory view is placed in a modal container inside this layout. The
            // three PO routes open as closable fragments instead.
            case NavigationRoutes.OrderWarehouseDetail:
                var fragment = new OrderWarehousesInventoryFragment();
                NavigateToFragment(Resource.Id.orderWarehousesInventoryModalContainer, fragment, navigationParam);
                break;
            
            case NavigationRoutes.PrepareItemForNewPo:
                var prepFragment = new PrepareItemForNewPurchaseOrderFragment();
                NavigateToClosableFragment(prepFragment, navigationParam);
                break;
            
            case NavigationRoutes.EditPurchaseOrder:
                var editPoFragment = new EditPurchaseOrderFragment();
                NavigateToClosableFragment(editPoFragment, navigationParam);
                break;
            
            case NavigationRoutes.SelectPoToLinkItem:
                var selectPoFragment = new SelectPurchaseOrderToLinkItemFragment();
                NavigateToClosableFragment(selectPoFragment, navigationParam); 
                break;
            default:
                return;
        }
    }
    
    /// <summary>
    /// The order matters: the widget lookups must finish before DoBind uses the fields they fill.
    /// </summary>
    protected override void InitView()
    {
        base.InitView();
        
        InitToolbarContent();
        InitViewContent();
        InitPurchaseOrderLayout();
        InitDropdownLayouts();
    }
    
    
    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<T>, T> bindingSet)
    {
        base.DoBind(bindingSet);
        
        // Order Qty
        bindingSet.Bind(orderQuantityInputLayout)
            .For(e => e.Hint).To<string>(vm => vm.QuantityString);
        
        // Two-way binding sends formatted user input back to QtyValue and shows view model changes
        // in the field.
        bindingSet.Bind(QtyController)
            .For(e => e.Number)
            .To(vm => vm.QtyValue)
            .TwoWay();
        
        // warehouse string
        bindingSet.Bind(orderWarehouseInputLayout)
            .For(e => e.Hint).To<string>(vm => vm.WarehouseString);
        
        // The warehouse field shows the text of the option currently selected in the view model's
        // dropdown.
        bindingSet.Bind(orderWarehouseInputLayout)
            .For(e => e.EditText.Text).To<string>(vm => vm.WarehouseDropdown.SelectedOption);
        
        // One-way: the adapter's items follow the view model's collection, but the adapter never
        // writes them back.
        bindingSet.Bind(orderWarehouseDropdownItemsAdapter)
            .For(e => e.Items)
            .To<DropdownItemsCollection>(vm => vm.WarehouseDropdown)
            .OneWay();
        
        // Selecting an entry runs the view model's command with the selected index.
        bindingSet.Bind(orderWarehouseDropdownItemsAdapter)
            .For(e => e.SelectionChangedCommand)
            .To<CommunityToolkit.Mvvm.Input.RelayCommand<int>>(vm => vm.WarehouseDropdown.SelectionChangedCommand);
        
        bindingSet.Bind(viewWarehouseInventoryButton)
            .For(e => e.Text)
            .To(vm => vm.ViewWarehouseInventoryString);
        
        bindingSet.Bind(viewWarehouseInventoryButton)
            .For(e => e.BindClick())
            .To(vm => vm.ViewWarehouseInventoryCommand);
        
        // The inventory button shows only for stock items. A null IsStock hides it.
        bindingSet.Bind(viewWarehouseInventoryButton)
            .For(e => e.BindVisible())
            .To(vm => vm.IsStock)
            .DefaultWhenNull(false);

        // -------------------------------------------
        
        // link to po layout
        BindPurchaseOrderLinkToLayout(bindingSet);
        
        // linked po layout
        BindPurchaseOrderLinkedLayout(bindingSet);
    }

    /// <summary>
    /// Binds the section offered while the item is not linked to a PO. Its visibility comes from
    /// ShouldDisplayLinkToPoSection.
    /// </summary>
    private void BindPurchaseOrderLinkToLayout(BaseBindingDescriptionSet<BaseFragment<T>, T> bindingSet)
    {
        bindingSet.Bind(purchaseOrderLinkToLayout)
            .For(e => e.BindVisible())
            .To(vm => vm.ShouldDisplayLinkToPoSection)
            .DefaultWhenNull(false);

        bindingSet.Bind(purchaseOrderTitleTextView)
            .For(e => e.Text).To<string>(vm => vm.LinkToPoTitle);
        
        bindingSet.Bind(purchaseOrderDescriptionTextView)
            .For(e => e.Text).To<string>(vm => vm.LinkToPoHint);
        
        bindingSet.Bind(linkToPurchaseOrderButton)
            .For(e => e.Text).To<string>(vm => vm.LinkToPoButtonTitle);
        
        bindingSet.Bind(linkToPurchaseOrderButton)
            .For(e => e.BindClick())
            .To(vm => vm.LinkToPoCommand);
        
         // Binding this fragment's own property routes the view model's interaction through the
         // subscribing setter.
         bindingSet.Bind(this)
            .For(e => e.PoUnlinkedInteraction)
            .To(vm => vm.PoUnlinkedInteraction);
    }
    
    /// <summary>
    /// The info note and the linked-PO card both follow IsLinkedToPo, so they appear and disappear
    /// together.
    /// </summary>
    private void BindPurchaseOrderLinkedLayout(BaseBindingDescriptionSet<BaseFragment<T>, T> bindingSet)
    {
        bindingSet.Bind(infoNoteLayout)
            .For(e => e.BindVisible())
            .To(vm => vm.IsLinkedToPo)
            .DefaultWhenNull(false);

        bindingSet.Bind(infoTextView)
            .For(e => e.Text).To<string>(vm => vm.NewItemLinkedToPoHint);
        
        bindingSet.Bind(purchaseOrderLinkedLayout)
            .For(e => e.BindVisible())
            .To(vm => vm.IsLinkedToPo)
            .DefaultWhenNull(false);

        bindingSet.Bind(purchaseOrderLinkedTitleTextView)
            .For(e => e.Text).To<string>(vm => vm.LinkedToPoTitle);
        
        bindingSet.Bind(purchaseOrderLinkedDescriptionTextView)
            .For(e => e.Text).To<string>(vm => vm.LinkedToPoNumber);
        
        bindingSet.Bind(viewLinkedPurchaseOrderButton)
            .For(e => e.Text).To<string>(vm => vm.ViewPoTitle);
        
        bindingSet.Bind(viewLinkedPurchaseOrderButton)
            .For(e => e.BindClick())
            .To(vm => vm.ViewLinkedPoCommand);
        
        // The view button has its own visibility flag, so the linked card can show without it when
        // CanViewLinkedPo is false or null.
        bindingSet.Bind(viewLinkedPurchaseOrderButton)
            .For(e => e.BindVisible())
            .To(vm => vm.CanViewLinkedPo)
            .DefaultWhenNull(false);
    }
    
    #endregion
    
    
    #region Init Views 
    
    /// <summary>
    /// The null-forgiving lookups assume the layout contains each id. A missing view leaves the
    /// field null until it is used.
    /// </summary>
    private void InitViewContent()
    {
        itemNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.itemNumberInputLayout)!;
        descriptionInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.descriptionInputLayout)!;
        descriptionEditText = View.FindViewById<TextInputEditText>(Resource.Id.descriptionEditText)!;
        
        orderQuantityInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderQuantityInputLayout)!;
        // If the quantity edit text is missing, the null-conditional call leaves QtyController
        // null. The trailing ! only silences the compiler warning. Quantity passes 6 and 5 to
        // FormatAsDecimal, while price passes 6 and 2.
        QtyController = View.FindViewById<TextInputEditText>(Resource.Id.orderQuantityEditText)?.FormatAsDecimal(6, 5)!;
        priceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.priceInputLayout)!;
        PriceController = priceInputLayout?.EditText.FormatAsDecimal(6, 2);
        extendedPriceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.extendedPriceInputLayout)!;
        viewWarehouseInventoryButton = View.FindViewById<MaterialButton>(Resource.Id.viewWarehouseInventoryButton)!;
    }
    
    private void InitPurchaseOrderLayout()
    {
        purchaseOrderLinkToLayout = View.FindViewById<LinearLayout>(Resource.Id.purchaseOrderLinkToLayout)!;
        purchaseOrderTitleTextView = View.FindViewById<TextView>(Resource.Id.purchaseOrderTitleTextView)!;
        purchaseOrderDescriptionTextView = View.FindViewById<TextView>(Resource.Id.purchaseOrderDescriptionTextView)!;
        linkToPurchaseOrderButton = View.FindViewById<Button>(Resource.Id.linkToPurchaseOrderButton)!;
        
        // reference the included layout
        infoNoteLayout = View.FindViewById<CardView>(Resource.Id.infoNoteLayout)!;
        // The info text is looked up inside the included card rather than the whole view, so the
        // id is resolved within that card.
        infoTextView = infoNoteLayout.FindViewById<TextView>(Resource.Id.infoText)!;
        
        purchaseOrderLinkedLayout = View.FindViewById<LinearLayout>(Resource.Id.purchaseOrderLinkedLayout)!;
        purchaseOrderLinkedTitleTextView = View.FindViewById<TextView>(Resource.Id.purchaseOrderLinkedTitleTextView)!;
        purchaseOrderLinkedDescriptionTextView = View.FindViewById<TextView>(Resource.Id.purchaseOrderLinkedDescriptionTextView)!;
        viewLinkedPurchaseOrderButton = View.FindViewById<Button>(Resource.Id.viewLinkedPurchaseOrderButton)!;
        
        // set background for po layouts to dynamically apply cornerRadius based on theme
        var background = GetDrawableWithRadius();
        // The same drawable instance becomes the background of both PO layouts.
        purchaseOrderLinkToLayout.Background = background;
        purchaseOrderLinkedLayout.Background = background;
    }
    
    private void InitDropdownLayouts()
    {
        // initialize system dropdown
        systemInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.systemInputLayout)!;
        systemDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.systemDropdownTextView)!;
        // Each dropdown's adapter comes from its AutoCompleteTextView. DoBind later binds the
        // warehouse adapter's items and selection command.
        systemDropdownItemsAdapter = systemDropdownTextView.GetDropdownItemsAdapter();
        
        // initialize job dropdown
        jobInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.jobInputLayout)!;
        jobDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.jobDropdownTextView)!;
        jobDropdownItemsAdapter = jobDropdownTextView.GetDropdownItemsAdapter();
        
        // initialize warehouse dropdown
        orderWarehouseInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderWarehouseInputLayout)!;
        orderWarehouseDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.orderWarehouseDropdownTextView)!;
        orderWarehouseDropdownItemsAdapter = orderWarehouseDropdownTextView.GetDropdownItemsAdapter();
    }
    
    #endregion
    
    #region Util

    /// <summary>
    /// Builds a GradientDrawable filled with the smdk_10_om color for the current context. Its
    /// corner radius comes from the card_corner_radius dimension.
    /// </summary>
    private Drawable GetDrawableWithRadius()
    {
        var drawable = new GradientDrawable();

        // RequireContext needs the fragment to be attached, which it is while the views are being
        // initialized.
        var color = ContextCompat.GetColor(RequireContext(), Resource.Color.smdk_10_om);
        drawable.SetColor(new Color(color));
        
        drawable.SetCornerRadius(Resource.Dimension.card_corner_radius.GetIntDimen());
        return drawable;
    }

    /// <summary>
    /// Handles the PO-unlinked interaction. It takes the message, button title and callback from
    /// the info and shows the snackbar anchored on the link-to layout.
    /// </summary>
    private void OnPoUnlinked(object sender, PoUnlinkedSnackbarInfo snackbarInfo)
    {
        var titleText = snackbarInfo.MessageText;
        var actionButtonTitle = snackbarInfo.ViewText;
        var action = snackbarInfo.ViewAction;
        
        // Posting with PostOnAnimation defers the snackbar to the next animation frame of that
        // view instead of creating it inside the event call.
        purchaseOrderLinkToLayout.PostOnAnimation(new Java.Lang.Runnable(ShowSnackbarWithAction(purchaseOrderLinkToLayout, titleText, actionButtonTitle, action)));
    }

    /// <summary>
    /// Returns a deferred action rather than showing the snackbar directly, so the caller can wrap
    /// it in a Java Runnable and post it.
    /// </summary>
    private Action ShowSnackbarWithAction(View view, string message, string actionButtonTitle, Action action)
    {
        return () =>
        {
            var snackbar = Snackbar.Make(view, message, Snackbar.LengthLong)
                .SetAction(actionButtonTitle, _ =>
                {
                    // The caller's callback runs only when the user taps the action button.
                    action();
                });
            
            // The action text is colored from the smdk_100_om resource.
            snackbar.SetActionTextColor(Resource.Color.smdk_100_om.GetColor());
            // Looks up the snackbar's message view by the snackbar_text id. If it is not found,
            // the null-conditional calls skip the styling and the snackbar still shows.
            var snackbarTextView = snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            snackbarTextView?.SetTextColor(Color.White);
            // Allows up to five lines so that longer messages wrap instead of being cut off.
            snackbarTextView?.SetMaxLines(5);
            snackbar.Show();
        };
    }
    #endregion
}
