/*
 * Builds the Android screen for one order's summary. It finds its views, binds them to an
 * OrderSummaryViewModel, and turns the view model's navigation requests into fragment
 * transactions. InitView must run before DoBind, because it assigns every view field and creates
 * the two RecyclerView adapters from the view model's collections, and DoBind then wires those
 * fields to view model properties and commands. Two fragment properties, IsScheduleEmpty and
 * IsReadOnlyAccessMode, are bound targets whose setters adjust padding and button colors. The
 * schedule button runs a date picker and then a time picker, and passes the combined value to the
 * view model's AddScheduleDateCommand.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Java.Lang;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Order.CreateFollowUp;
using Veltenex.Mobile.Droid.Views.Fragments.Order.CreateQuote;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Documents;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Forms;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items;
using Veltenex.Mobile.Droid.Views.Fragments.Order.LinkedQuotes;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Notes;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Payments;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Systems;
using Veltenex.Mobile.Droid.Views.Fragments.ServiceHistory;
using TinyIoC;
using SMBaseBaseFragment = Veltenex.Mobile.Droid.Views.Abstract.SMBaseBaseFragment<Veltenex.Mobile.Core.ViewModels.Order.Summary.OrderSummaryViewModel>;

namespace Veltenex.Mobile.Droid.Views.Fragments;

/// <summary>
/// Screen fragment typed to OrderSummaryViewModel through the SMBaseBaseFragment alias declared
/// with the using directives.
/// </summary>
public class OrderSummaryFragment : SMBaseBaseFragment
{
    /// <summary>
    /// The four status colors are resolved once, when the fragment is constructed, and are only
    /// read by the IsReadOnlyAccessMode setter to tint indicateCompletedStatusButton.
    /// </summary>
    private readonly Color completeTextColor = ResourceExtensions.GetColor(Resource.Color.greenCompletedStatusTextColor);
    private readonly Color historicalTextColor = ResourceExtensions.GetColor(Resource.Color.smGrayDark);
    private readonly Color completeBgColor = ResourceExtensions.GetColor(Resource.Color.smGreenStatus);
    private readonly Color historicalBgColor = ResourceExtensions.GetColor(Resource.Color.smGrey);

    #region BindingStuff
    /// <summary>
    /// View fields below are assigned in InitView and its helpers, so they are null until InitView
    /// has run; every binding in DoBind depends on them being set first.
    /// </summary>
    private TextView toolbarTitleTextView;
    private MaterialButton changeStatusButton;
    private MaterialButton indicateCompletedStatusButton;
    private ImageButton moreImageButton;
    private NestedScrollView scrollRootLayout;
    private LinearLayout createDateLayout;
    private TextView createDateTextView;

    private TextView companyNameTextView;
    private TextView addressTextView;
    private TextView workTypeTextView;
    private TextView departmentTextView;

    private LinearLayout totalAmountLayout;
    private TextView totalAmountTextView;
    private TextView termTextView;
    private RecyclerView chipsItemsRecyclerView;
    private OrderDetailsChipItemsAdapter chipItemsAdapter;

    private OrderDetailsActionItemsAdapter actionItemsAdapter;
    private RecyclerView actionsRecyclerView;

    private TextView contactTextView;
    private TextView contactDotSeparatorTextView;
    private TextView phoneTextView;
    private View historicalViewNoteLayout;
    private TextView historicalViewNoteInfoTextView;

    private CardView warningCardView;
    private TextView warningTextView;
    private CardView followUpCardView;
    private TextView followUpTextView;
    private CardView editSummaryCardView;

    private TextView requestTitleTextView;
    private TextView requestTextView;
    private TextView noRequestTextView;
    private TextView requestShowMoreTextView;

    private LinearLayout contractInformationRootLayout;
    private TextView contractInformationTitleTextView;
    private TextView contractInformationTextView;
    private TextView noContractInformationTextView;
    private TextView contractInformationShowMoreTextView;

    private TextView scheduleTitleTextView;
    private TextView scheduleTextView;

    private Button addScheduleButton;
    private Button clearScheduleButton;
    private View requestLayoutView;
    private View scheduleLayoutView;

    /// <summary>
    /// Backing field for IsScheduleEmpty, written by the one-way binding from the view model's
    /// IsScheduleEmpty.
    /// </summary>
    private bool isScheduleEmpty;
    /// <summary>
    /// Vertical padding in pixels for scheduleTextView, read from the smSpace dimension in
    /// InitView; it stays 0 until then.
    /// </summary>
    private int padding;
    /// <summary>
    /// Backing field for IsReadOnlyAccessMode; the setter compares against it so that repeated
    /// equal values do nothing.
    /// </summary>
    private bool isReadOnlyAccessMode;

    /// <summary>
    /// Filled by TinyIoC when the constructor calls BuildUp; HandleScheduleAddButtonClicked relies
    /// on it for both pickers.
    /// </summary>
    [Inject]
    public IPickerDialog PickerDialog { get; set; }
    #endregion

    public OrderSummaryFragment()
    {
        // BuildUp resolves and assigns the instance's settable properties from the current
        // container, which is how PickerDialog receives a value without constructor parameters.
        TinyIoCContainer.Current.BuildUp(this);
    }

    #region Overrides
    protected override int ResourceLayoutId => Resource.Layout.OrderSummaryFragment;
    protected override int ToolbarId => Resource.Id.toolbar;
    /// <summary>
    /// No options menu and no toolbar title from the base: the title text is bound to
    /// toolbarTitleTextView in DoBind instead.
    /// </summary>
    protected override bool HasOptionsMenu => false;
    protected override bool ShowTitleOnToolbar => false;

    protected override void SubscribeForLayoutEvents()
    {
        // Paired with UnsubscribeForLayoutEvents, which removes the same Navigate handler, so the
        // view model does not keep calling into a detached fragment.
        base.SubscribeForLayoutEvents();
        ViewModel.ChildNavigationEvent += Navigate;
    }

    /// <summary>
    /// Removes the Navigate handler from the view model's ChildNavigationEvent; the sender and
    /// arguments are ignored.
    /// </summary>
    private void OnChildNavigateRequested(object sender, NavigationArgs e)
    {
        ViewModel.ChildNavigationEvent -= Navigate;
    }
    #endregion

    public bool IsScheduleEmpty
    {
        get => isScheduleEmpty;
        // The padding update runs on every set, whatever SetField decides about change
        // notification. For example, with padding 16 an empty schedule gets 0 top and bottom and a
        // non-empty one gets 16 on each side; horizontal padding is always set to 0.
        set
        {
            this.SetField(ref isScheduleEmpty, value, nameof(IsScheduleEmpty));
            var verticalPadding = value ? 0 : padding;
            // scheduleTextView must already be assigned, so this setter is only safe once InitView
            // has run.
            scheduleTextView.SetPadding(0, verticalPadding, 0, verticalPadding);
        }
    }

    public bool IsReadOnlyAccessMode
    {
        get => isReadOnlyAccessMode;
        // Tints the indicateCompletedStatusButton, which DoBind shows only in read-only mode; a
        // completed order takes precedence over a historical one, and if neither flag is set the
        // button keeps its current colors.
        set
        {
            if (value == isReadOnlyAccessMode)
                return;

            isReadOnlyAccessMode = value;
            OnPropertyChanged(nameof(IsReadOnlyAccessMode));

            // Hard cast, so ViewModel must be a BaseOrderHeaderViewModel or this throws
            // InvalidCastException.
            var headerViewModel = (BaseOrderHeaderViewModel)ViewModel;
            if (headerViewModel.IsOrderCompleted)
            {
                indicateCompletedStatusButton.SetTextColor(completeTextColor);
                // Background may be null, in which case only the text color changes; SetTint takes
                // the color as a packed int.
                indicateCompletedStatusButton.Background?.SetTint((int)completeBgColor);
                return;
            }

            if (headerViewModel.IsHistorical)
            {
                indicateCompletedStatusButton.SetTextColor(historicalTextColor);
                indicateCompletedStatusButton.Background?.SetTint((int)historicalBgColor);
            }
        }
    }

    protected override void UnsubscribeForLayoutEvents()
    {
        base.UnsubscribeForLayoutEvents();

        // Counterpart of the subscription in SubscribeForLayoutEvents.
        ViewModel.ChildNavigationEvent -= Navigate;
    }

    protected override void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        // Back from the toolbar unwinds this fragment's own child stack first, then the parent's;
        // when both stacks are empty the click does nothing. PopBackStackImmediate runs the pop
        // synchronously, so the counts are up to date when this handler returns.
        if (ChildFragmentManager.BackStackEntryCount > 0)
        {
           ChildFragmentManager.PopBackStackImmediate();
        }
        else
        {
            if (ParentFragmentManager.BackStackEntryCount > 0)
                ParentFragmentManager.PopBackStackImmediate();
        }
    }

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        // The base handling runs first for every route, including the two that only pop the parent
        // stack.
        base.OnNavigateRequested(navigationRoute, navigationParam);

        // PopOrderSummaryModal and OrderDetails both remove the top of the parent stack and return
        // before the home fragment is looked up or a new fragment is created.
        if (navigationRoute == NavigationRoutes.PopOrderSummaryModal)
        {
            ParentFragmentManager.PopBackStackImmediate();
            return;
        }

        if (navigationRoute == NavigationRoutes.OrderDetails)
        {
            ParentFragmentManager.PopBackStackImmediate();
            return;
        }

        // Fetched before the switch, so it is also fetched for routes the switch then rejects;
        // only the first branch below uses it.
        var homeFragment = MainActivity.Instance.GetHomeFragmentInstance();

        // Each route maps to a new fragment instance; any other route value throws
        // ArgumentOutOfRangeException and nothing is navigated. OrderSummary creates another
        // OrderSummaryFragment, which falls through to the last branch below.
        Fragment fragment = navigationRoute switch
        {
            NavigationRoutes.OrderNote => new OrderNotesFragment(),
            NavigationRoutes.OrderItems => new OrderItemsFragment(),
            NavigationRoutes.OrderDocuments => new OrderDocumentsFragment(),
            NavigationRoutes.OrderPaymentDetails => new OrderPaymentDetailFragment(),
            NavigationRoutes.OrderSignatures => new OrderSignaturesFragment(),
            NavigationRoutes.OrderFormsListing => new OrderFormsFragment(),
            NavigationRoutes.OrderSystems => new OrderSystemsFragment(),
            NavigationRoutes.SendReceipt => new SendReceiptFragment(),
            NavigationRoutes.OrderSummary => new OrderSummaryFragment(),
            NavigationRoutes.OrderCreateQuote => new OrderCreateQuoteFragment(),
            NavigationRoutes.OrderCreateFollowUp => new OrderCreateFollowUpFragment(),
            NavigationRoutes.ServiceHistory => new ServiceHistoryListFragment(),
            NavigationRoutes.LinkedQuotes => new OrderLinkedQuotesFragment(),
            NavigationRoutes.OrderContractDetail => new OrderSummaryContractFragment(),
            NavigationRoutes.OrderEditContact => new OrderSummaryEditContactFragment(),
            NavigationRoutes.OrderEdit => new OrderSummaryEditFragment(),
            NavigationRoutes.OrderRequest => new OrderSummaryRequestFragment(),
            _ => throw new ArgumentOutOfRangeException(nameof(navigationRoute), navigationRoute, null),
        };

        // Section routes such as notes, items, documents and systems are placed in
        // contentFrameLayout through the home fragment's ChildFragmentManager rather than this
        // fragment's own manager.
        if (navigationRoute is NavigationRoutes.OrderNote or NavigationRoutes.OrderItems or NavigationRoutes.OrderDocuments or NavigationRoutes.OrderPaymentDetails or NavigationRoutes.OrderSignatures or NavigationRoutes.OrderSystems or NavigationRoutes.ServiceHistory or NavigationRoutes.LinkedQuotes or NavigationRoutes.OrderFormsListing)
        {
            if (ChildFragmentManager.BackStackEntryCount > 0)
            {
                // PopBackStack only enqueues the pop, unlike the immediate calls elsewhere, so the
                // pop is carried out later by this fragment's own manager and is separate from the
                // transaction made on the home fragment's manager.
                ChildFragmentManager.PopBackStack();
            }
            NavigateToFragment(Resource.Id.contentFrameLayout, fragment, navigationParam, homeFragment.ChildFragmentManager);
        }
        else if (navigationRoute is NavigationRoutes.SendReceipt or NavigationRoutes.OrderEdit or NavigationRoutes.OrderEditContact or NavigationRoutes.OrderContractDetail or NavigationRoutes.OrderRequest or NavigationRoutes.OrderCreateFollowUp or NavigationRoutes.OrderCreateQuote)
        {
            // Edit, request, contract, receipt, quote and follow-up routes open through
            // NavigateToClosableFragment with the navigation parameter.
            NavigateToClosableFragment(fragment, navigationParam);
        }
        else
        {
            // Reached only by OrderSummary, the one switched route not listed in either group
            // above; it uses the NavigateToFragment overload without an explicit fragment manager.
            NavigateToFragment(Resource.Id.contentFrameLayout, fragment, navigationParam);
        }
    }

    protected override void InitView()
    {
        base.InitView();

        // GetDimension returns pixels as a float, and the cast truncates any fraction. The value
        // must be read before any binding sets IsScheduleEmpty.
        padding = (int)Resources.GetDimension(Resource.Dimension.smSpace);

        InitToolbarContent();
        InitHistoricalViewNoteLayout();
        // The recycler views are set up before the text views because their adapters are built
        // from ViewModel collections, so ViewModel must already exist when InitView runs.
        InitRecyclerViews();
        InitTextViews();

        scrollRootLayout = View.FindViewById<NestedScrollView>(Resource.Id.scroll_root_layout);

        companyNameTextView = View.FindViewById<TextView>(Resource.Id.company_name);
        addressTextView = View.FindViewById<TextView>(Resource.Id.address_text);

        contactTextView = View.FindViewById<TextView>(Resource.Id.contact_text);
        contactDotSeparatorTextView = View.FindViewById<TextView>(Resource.Id.contact_dot_separator);
        phoneTextView = View.FindViewById<TextView>(Resource.Id.phone_text);

        departmentTextView = View.FindViewById<TextView>(Resource.Id.department_text);
        workTypeTextView = View.FindViewById<TextView>(Resource.Id.work_type_text);
        warningCardView = View.FindViewById<CardView>(Resource.Id.warning_note_cardview);
        warningTextView = View.FindViewById<TextView>(Resource.Id.warning_note_text);
        followUpCardView = View.FindViewById<CardView>(Resource.Id.follow_up_card);
        followUpTextView = View.FindViewById<TextView>(Resource.Id.follow_up_text);
        editSummaryCardView = View.FindViewById<CardView>(Resource.Id.edit_summary_cardview);
        InitRequestTextViews();
        InitContractInformationTextViews();
        scheduleTitleTextView = View.FindViewById<TextView>(Resource.Id.schedule_title_text);
        scheduleTextView = View.FindViewById<TextView>(Resource.Id.schedule_text);
        addScheduleButton = View.FindViewById<Button>(Resource.Id.schedule_add_cta);
        // The picker flow is awaited inside the click handler, so a second tap can start another
        // flow while the first is still open.
        addScheduleButton.AddClickHandler(async () => await HandleScheduleAddButtonClicked());
        clearScheduleButton = View.FindViewById<Button>(Resource.Id.clear_schedule_cta);
        requestLayoutView = View.FindViewById<View>(Resource.Id.request_action_layout);
        scheduleLayoutView = View.FindViewById<View>(Resource.Id.schedule_action_layout);
    }

    private void InitHistoricalViewNoteLayout()
    {
        historicalViewNoteLayout = View.FindViewById<View>(Resource.Id.historicalViewTextView);
        // If the historicalViewTextView layout is absent, the info text view stays null as well
        // instead of throwing.
        historicalViewNoteInfoTextView = historicalViewNoteLayout?.FindViewById<TextView>(Resource.Id.infoNoteText);
    }

    protected override void ViewModelCreated()
    {
        // Set before the base call so the banner container id is already in place when
        // base.ViewModelCreated runs.
        ViewModel.ErrorBannerContainerIdentifier = Resource.Id.crossCuttingBannerContainer;

        base.ViewModelCreated();
    }

    #region Bindings
    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderSummaryViewModel>, OrderSummaryViewModel> bindingSet)
    {
        // Base bindings are registered first; everything below adds to the same binding set.
        base.DoBind(bindingSet);

        bindingSet.Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        // changeStatusButton and indicateCompletedStatusButton show the same Status text, and the
        // read-only flag swaps them: one is hidden while the other is visible.
        bindingSet.Bind(changeStatusButton)
            .For(v => v.Text)
            .To(vm => vm.Status);

        bindingSet.Bind(changeStatusButton).For(v => v.BindClick())
            .To(vm => vm.ChangeStatusCommand);

        bindingSet.Bind(changeStatusButton)
            .For(v => v.BindHidden())
            .To(vm => vm.IsReadOnlyAccessMode);

        bindingSet.Bind(indicateCompletedStatusButton)
            .For(v => v.Text)
            .To(vm => vm.Status);

        bindingSet.Bind(indicateCompletedStatusButton)
            .For(v => v.BindVisible())
            .To(vm => vm.IsReadOnlyAccessMode);

        // Two-way binding into this fragment's own property, so read-only changes also run the
        // setter that recolors indicateCompletedStatusButton.
        bindingSet.Bind(this)
            .For(v => v.IsReadOnlyAccessMode)
            .To(vm => vm.IsReadOnlyAccessMode)
            .TwoWay();

        bindingSet.Bind(moreImageButton).For(v => v.BindClick())
            .To(vm => vm.ShowKebabMenuCommand);

        bindingSet.Bind(moreImageButton)
            .For(v => v.BindHidden())
            .To(vm => vm.IsReadOnlyAccessMode);

        bindingSet.Bind(createDateLayout)
            .For(v => v.BindVisible())
            .To(vm => vm.DisplayDurationTime);

        bindingSet.Bind(createDateTextView)
            .For(v => v.Text)
            .To(vm => vm.DurationTime);

        bindingSet.Bind(addressTextView)
            .For(v => v.Text)
            .To(vm => vm.Address);

        bindingSet.Bind(addressTextView).For(v => v.BindClick())
            .To(vm => vm.OpenLocationInMapsCommand);

        bindingSet.Bind(workTypeTextView)
            .For(v => v.Text)
            .To(vm => vm.WorkTypeDesc);

        bindingSet.Bind(departmentTextView)
            .For(v => v.Text)
            .To(vm => vm.DeptDesc);

        bindingSet.Bind(companyNameTextView)
            .For(v => v.Text)
            .To(vm => vm.Company);

        bindingSet.Bind(totalAmountLayout)
            .For(v => v.BindVisible())
            .To(vm => vm.ShouldDisplayPrices);

        bindingSet.Bind(totalAmountTextView)
            .For(v => v.Text)
            .To(vm => vm.TotalAmount);

        bindingSet.Bind(termTextView)
            .For(v => v.Text)
            .To(vm => vm.Term);

        // The chips row is hidden for historical orders, while historicalViewNoteLayout below is
        // shown for the same flag.
        bindingSet.Bind(chipsItemsRecyclerView)
            .For(v => v.BindHidden())
            .To(vm => vm.IsHistorical);

        // One-way item bindings replace the adapter collections that InitRecyclerViews passed to
        // the adapter constructors.
        bindingSet.Bind(chipItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.ChipsCollection)
            .OneWay();

        bindingSet.Bind(chipItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.ChipSelectedCommand);

        bindingSet.Bind(actionItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.ActionsCollection)
            .OneWay();

        bindingSet.Bind(actionItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.ActionSelectedCommand);

        bindingSet.Bind(companyNameTextView)
            .For(v => v.Text)
            .To(vm => vm.Company);

        bindingSet.Bind(addressTextView)
            .For(v => v.Text)
            .To(vm => vm.Address);

        bindingSet.Bind(addressTextView).For(v => v.BindClick())
            .To(vm => vm.OpenLocationInMapsCommand);

        bindingSet.Bind(contactTextView)
            .For(v => v.Text)
            .To(vm => vm.ContactName);

        bindingSet.Bind(phoneTextView)
            .For(v => v.Text)
            .To(vm => vm.PhoneNumber);

        bindingSet.Bind(phoneTextView).For(v => v.BindClick())
            .To(vm => vm.CallCommand);

        // The contact name and its dot separator share ShouldDisplayContactName, so the separator
        // never appears without a name.
        bindingSet.Bind(contactTextView)
            .For(v => v.BindVisible())
            .To(vm => vm.ShouldDisplayContactName);

        bindingSet.Bind(contactDotSeparatorTextView)
            .For(v => v.BindVisible())
            .To(vm => vm.ShouldDisplayContactName);

        bindingSet.Bind(warningCardView)
            .For(v => v.BindVisible())
            .To(vm => vm.HasHandlingNote);

        bindingSet.Bind(warningCardView).For(v => v.BindClick())
            .To(vm => vm.OpenHandlingNoteCommand);

        bindingSet.Bind(historicalViewNoteLayout)
            .For(v => v.BindVisible())
            .To(vm => vm.IsHistorical);

        bindingSet.Bind(historicalViewNoteInfoTextView)
            .For(v => v.Text)
            .To(vm => vm.HistoricalViewNoteText);

        bindingSet.Bind(warningTextView)
            .For(v => v.Text)
            .To(vm => vm.SpecialNote);

        bindingSet.Bind(followUpCardView)
            .For(v => v.BindVisible())
            .To(vm => vm.IsFollowUpOrder);

        bindingSet.Bind(followUpTextView)
            .For(v => v.Text)
            .To(vm => vm.FollowUpText);

        bindingSet.Bind(editSummaryCardView).For(v => v.BindClick())
            .To(vm => vm.OpenEditSummaryDialogCommand);

        bindingSet.Bind(editSummaryCardView)
            .For(v => v.BindHidden())
            .To(vm => vm.IsReadOnlyAccessMode);

        bindingSet.Bind(requestTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.RequestTitle);

        bindingSet.Bind(requestTextView)
            .For(v => v.Text)
            .To(vm => vm.Request);

        // Both show-more links display the same SeeMoreButtonText, but each opens its own section
        // through a separate command.
        bindingSet.Bind(requestShowMoreTextView)
            .For(v => v.Text)
            .To(vm => vm.SeeMoreButtonText);

        bindingSet.Bind(requestShowMoreTextView).For(v => v.BindClick())
            .To(vm => vm.OpenRequestCommand);

        // BoolVisibilityGoneConverter maps false to Gone, so a hidden section takes no layout
        // space.
        bindingSet.Bind(contractInformationRootLayout)
            .For(v => v.Visibility)
            .To(vm => vm.ShouldShowContractSection)
            .WithConversion<BoolVisibilityGoneConverter>();

        bindingSet.Bind(contractInformationTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.ContractInformationTitle);

        bindingSet.Bind(contractInformationTextView)
            .For(v => v.Text)
            .To(vm => vm.ContractInformation);

        bindingSet.Bind(contractInformationShowMoreTextView)
            .For(v => v.Text)
            .To(vm => vm.SeeMoreButtonText);

        bindingSet.Bind(contractInformationShowMoreTextView).For(v => v.BindClick())
            .To(vm => vm.OpenContractInformationCommand);

        bindingSet.Bind(scheduleTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.ScheduleTitle);

        bindingSet.Bind(scheduleTextView)
            .For(v => v.Text)
            .To(vm => vm.Schedule);

        // One-way into the fragment's IsScheduleEmpty setter, which is what changes the schedule
        // text padding.
        bindingSet.Bind(this)
            .For(v => v.IsScheduleEmpty)
            .To(vm => vm.IsScheduleEmpty);

        bindingSet.Bind(addScheduleButton)
            .For(v => v.Visibility)
            .To(vm => vm.IsAddScheduleButtonVisible)
            .WithConversion<BoolVisibilityGoneConverter>();

        bindingSet.Bind(addScheduleButton)
            .For(v => v.Text)
            .To(vm => vm.AddScheduleButtonText);

        bindingSet.Bind(clearScheduleButton)
            .For(v => v.Visibility)
            .To(vm => vm.IsClearScheduleButtonVisible)
            .WithConversion<BoolVisibilityGoneConverter>();

        bindingSet.Bind(clearScheduleButton)
            .For(v => v.Text)
            .To(vm => vm.ClearScheduleButtonText);

        bindingSet.Bind(clearScheduleButton).For(v => v.BindClick())
            .To(vm => vm.ClearScheduleDateCommand);

        // requestTextView and noRequestTextView use the plain and inverted converters on
        // HasRequest, so exactly one of the two is visible at a time.
        bindingSet.Bind(requestTextView)
            .For(v => v.Visibility)
            .To(vm => vm.HasRequest)
            .WithConversion<BoolVisibilityGoneConverter>();

        bindingSet.Bind(noRequestTextView)
            .For(v => v.Visibility)
            .To(vm => vm.HasRequest)
            .WithConversion<BoolVisibilityGoneInvertConverter>();

        bindingSet.Bind(noRequestTextView)
            .For(v => v.Text)
            .To(vm => vm.NoRequestFoundTitle);

        bindingSet.Bind(scheduleLayoutView)
            .For(v => v.Visibility)
            .To(vm => vm.IsScheduleSectionVisible)
            .WithConversion<BoolVisibilityGoneConverter>();

        // The contract text and its empty placeholder follow HasContractInformation in the same
        // complementary way as the request pair.
        bindingSet.Bind(contractInformationTextView)
            .For(v => v.Visibility)
            .To(vm => vm.HasContractInformation)
            .WithConversion<BoolVisibilityGoneConverter>();

        bindingSet.Bind(noContractInformationTextView)
            .For(v => v.Visibility)
            .To(vm => vm.HasContractInformation)
            .WithConversion<BoolVisibilityGoneInvertConverter>();

        bindingSet.Bind(noContractInformationTextView)
            .For(v => v.Text)
            .To(vm => vm.NoContractInformationTitle);
    }
    #endregion

    /// <summary>
    /// Finds the toolbar views that DoBind binds to Title, Status, the status commands and the
    /// kebab menu command.
    /// </summary>
    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbarTitleTextView);
        changeStatusButton = View.FindViewById<MaterialButton>(Resource.Id.changeStatusButton);
        indicateCompletedStatusButton = View.FindViewById<MaterialButton>(Resource.Id.indicateCompletedStatusButton);
        moreImageButton = View.FindViewById<ImageButton>(Resource.Id.moreImageButton);
    }

    private void InitTextViews()
    {
        createDateLayout = View.FindViewById<LinearLayout>(Resource.Id.duration_time_layout);
        createDateTextView = View.FindViewById<TextView>(Resource.Id.duration_time_text);

        companyNameTextView = View.FindViewById<TextView>(Resource.Id.company_name);
        addressTextView = View.FindViewById<TextView>(Resource.Id.address_text);

        workTypeTextView = View.FindViewById<TextView>(Resource.Id.work_type_text);

        totalAmountLayout = View.FindViewById<LinearLayout>(Resource.Id.totalAmountLinearLayout);
        totalAmountTextView = View.FindViewById<TextView>(Resource.Id.totalAmountTextView);
        termTextView = View.FindViewById<TextView>(Resource.Id.termTextView);
    }

    private void InitRecyclerViews()
    {
        InitChipsItemsRecyclerView();
        InitActionsRecyclerView();
    }

    /// <summary>
    /// Horizontal, non-reversed list of chips whose adapter starts from ViewModel.ChipsCollection;
    /// this call throws if ViewModel is not yet set.
    /// </summary>
    private void InitChipsItemsRecyclerView()
    {
        chipsItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.chipsItemsRecyclerView);

        chipsItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity(),
            LinearLayoutManager.Horizontal, false));
        chipItemsAdapter = new OrderDetailsChipItemsAdapter(ViewModel.ChipsCollection);
        chipsItemsRecyclerView.SetAdapter(chipItemsAdapter);

        // Pixel spacing from the same smSpace dimension used for the schedule padding, passed as
        // the second SpacesItemDecoration argument.
        var margingHorizontal = (int)Resources.GetDimension(Resource.Dimension.smSpace);
        chipsItemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(0,margingHorizontal));
    }

    private void InitActionsRecyclerView()
    {
        // The action list gets its adapter here; its layout manager is not set in this method.
        actionsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.action_items_recycler_view);

        actionItemsAdapter = new OrderDetailsActionItemsAdapter(ViewModel.ActionsCollection);
        actionsRecyclerView.SetAdapter(actionItemsAdapter);
    }

    private void InitRequestTextViews()
    {
        requestTitleTextView = View.FindViewById<TextView>(Resource.Id.request_title_text);
        requestShowMoreTextView = View.FindViewById<TextView>(Resource.Id.request_show_more_text);
        requestTextView = View.FindViewById<TextView>(Resource.Id.request_text);
        noRequestTextView = View.FindViewById<TextView>(Resource.Id.no_request_text);
        // Each text change, including the one the Request binding makes, schedules a visibility
        // check on the show-more link.
        requestTextView.AfterTextChanged += (sender, args) =>
        {
            //This is a fix to ensure measurements are updated
            requestTextView.PostDelayed(new Runnable(() =>
            {
                // LineCount is read after the delay so that layout has had time to measure the new
                // text; for example 12 lines shows the link and 9 lines hides it.
                requestShowMoreTextView.Visibility = requestTextView.LineCount >= 10 ? ViewStates.Visible : ViewStates.Gone;
            }), TimeSpan.FromMilliseconds(150).Milliseconds);
        };
    }

    private void InitContractInformationTextViews()
    {
        contractInformationRootLayout = View.FindViewById<LinearLayout>(Resource.Id.contract_info_layout_id);
        contractInformationTitleTextView = View.FindViewById<TextView>(Resource.Id.contract_info_title_text);
        contractInformationTextView = View.FindViewById<TextView>(Resource.Id.contract_info_text);
        noContractInformationTextView = View.FindViewById<TextView>(Resource.Id.no_contract_info_text);

        // The handler reads contractInformationShowMoreTextView only when the posted runnable
        // runs, after this method has returned, so the lookup further down has already assigned
        // it.
        contractInformationTextView.AfterTextChanged += (sender, args) =>
        {
            //This is a fix to ensure measurements are updated
            contractInformationTextView.PostDelayed(new Runnable(() =>
            {
                // Same threshold as the request section: 10 or more measured lines show the
                // contract show-more link, fewer hide it.
                contractInformationShowMoreTextView.Visibility = contractInformationTextView.LineCount >= 10 ? ViewStates.Visible : ViewStates.Gone;
            }), TimeSpan.FromMilliseconds(150).Milliseconds);
        };
        contractInformationShowMoreTextView = View.FindViewById<TextView>(Resource.Id.contract_info_show_more_text);
    }

    private async Task HandleScheduleAddButtonClicked()
    {
        // The date picker opens on the current moment, and its minimum is today at midnight, so no
        // earlier day can be chosen.
        var minDate = DateTime.Today;
        var getDateTask = await PickerDialog.DatePickerAsync(DateTime.Now, minDate);
        // Cancelling either picker leaves HasResult false, and the method returns without calling
        // the command.
        if (getDateTask.HasResult)
        {
            var time = await PickerDialog.TimePickerAsync(DateTime.Now);
            if (time.HasResult)
            {
                // Starts from the picked day at midnight and adds the picked time's hour, minute
                // and second; picking 14:30:00 gives 14:30:00 on that day, and milliseconds from
                // the time picker are dropped.
                var date = getDateTask.Result.Date;
                date = date.AddHours(time.Result.Hour);
                date = date.AddMinutes(time.Result.Minute);
                date = date.AddSeconds(time.Result.Second);

                // The combined DateTime is handed to the view model, which is left to store the
                // schedule and update the bound schedule texts and buttons.
                await ViewModel.AddScheduleDateCommand.ExecuteAsync(date);
            }
        }
    }
}
