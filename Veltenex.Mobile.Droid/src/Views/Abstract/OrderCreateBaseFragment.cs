/*
 * Provides the shared Android screen for creating an order and binds it to an
 * OrderCreateViewModel. InitView looks up the views, caches a spacing value and builds the
 * dropdown and list adapters, and DoBind then links those fields to view-model properties and
 * commands. DoBind, event subscription and the IsScheduleEmpty setter all use fields that InitView
 * assigns, so they depend on InitView having run first. The request field cannot be typed into:
 * tapping the overlay above it focuses the field and asks the view model to show the full
 * description, and the view model's TextModalSheetDismissed event clears that focus again. Adding
 * a schedule runs a date picker, then a time picker, and passes the combined value to
 * AddScheduleDateCommand.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Extensions;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Google.Android.Material.TextField;
using Mobile.Core.Utilities;
using TinyIoC;
using View = Android.Views.View;

namespace Veltenex.Mobile.Droid.Views.Abstract;

/// <summary>
/// The constraint on TViewModel lets the bindings and handlers below reach the title, dropdown,
/// schedule, item and command members of OrderCreateViewModel from any concrete order screen.
/// </summary>
public abstract class OrderCreateBaseFragment<TViewModel> : SMBaseClosableFragment<TViewModel> where TViewModel : OrderCreateViewModel
{
    private TextView toolbarTitleTextView;
    private TextInputLayout departmentsInputLayout;
    private AutoCompleteTextView departmentsDropdownTextView;
    private TextInputLayout workTypesInputLayout;
    private AutoCompleteTextView workTypesDropdownTextView;
    
    private EditText requestInputEditText;
    private FrameLayout requestTappableLayout;
    private TextInputLayout requestInputLayout;
    
    private DropdownItemsAdapter departmentsDropdownItemsAdapter;
    private DropdownItemsAdapter workTypesDropdownItemsAdapter;
    
    private CheckBox copySystemsFromOrderCheckBox;
    
    private TextView scheduleTitleTextView;
    private TextView scheduleTextView;
    
    private Button addScheduleButton;
    private Button clearScheduleButton;
    
    private View allItemsLayout;
    private TextView includeItemsTextView;
    private TextView itemsSelectedCountTextView;
    private Google.Android.Material.SwitchMaterial.SwitchMaterial includeAllItemsSwitch;
    private View itemComponentSeparator;
    
    private RecyclerView itemsRecyclerView;
    private CreateQuoteComponentsItemsAdapter adapter;
    private Button createQuoteButton;
    
    private bool isScheduleEmpty;
    /// <summary>
    /// Pixel value of the SmSpacing dimension, read once in InitView and used as the vertical
    /// padding of the schedule text.
    /// </summary>
    private int padding;
    /// <summary>
    /// Target of the binding to the view model's IsScheduleEmpty. Setting it also changes the
    /// schedule text padding, so it must not be set before InitViewContent has found
    /// scheduleTextView.
    /// </summary>
    public bool IsScheduleEmpty
    {
        get => isScheduleEmpty;
        set
        {
            SetField(ref isScheduleEmpty, value);

            // When the schedule is empty, top and bottom padding drop to 0 and the empty text view
            // takes no vertical space. Otherwise both sides get the cached spacing: with padding
            // 16, the view gets 16 above and 16 below.
            var textSize = value is true ? 0 : padding;
            
            scheduleTextView.SetPadding(0, textSize, 0, textSize);
        }
    }

    /// <summary>
    /// Filled by the BuildUp call in the constructor rather than set by callers.
    /// HandleScheduleAddButtonClicked relies on it being present.
    /// </summary>
    [Inject] public IPickerDialog PickerDialog { get; set; }

    protected OrderCreateBaseFragment()
    {
        // BuildUp fills the [Inject] properties of this instance from the current container at
        // construction time.
        TinyIoC.TinyIoCContainer.Current.BuildUp(this);
    }
    
    protected override void SubscribeForLayoutEvents()
    {
        base.SubscribeForLayoutEvents();
        requestTappableLayout.Click += RequestTappableLayoutOnClick;
        // Each handler added here is removed in UnsubscribeForLayoutEvents. Keeping the pairs
        // matched stops a repeated subscribe from running a handler twice.
        ViewModel.TextModalSheetDismissed += ViewModelOnTextModalSheetDismissed;
    }

    protected override void UnsubscribeForLayoutEvents()
    {
        requestTappableLayout.Click -= RequestTappableLayoutOnClick;
        ViewModel.TextModalSheetDismissed -= ViewModelOnTextModalSheetDismissed;
        base.UnsubscribeForLayoutEvents();
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<TViewModel>, TViewModel> bindingSet)
    {
        base.DoBind(bindingSet);
        
        bindingSet.Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        bindingSet.Bind(departmentsInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.DepartmentTitle);

        // Two-way binding: typing or choosing in the department field updates SelectedOption, and
        // a SelectedOption change from the view model rewrites the field text.
        bindingSet.Bind(departmentsInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.DepartmentDropdown.SelectedOption)
            .TwoWay();
        
        // The adapter's Items follow the dropdown object in one direction only, so the adapter
        // never writes back to the view model.
        bindingSet.Bind(departmentsDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.DepartmentDropdown)
            .OneWay();
        
        bindingSet.Bind(departmentsDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.DepartmentDropdown.SelectionChangedCommand);
        
        bindingSet.Bind(workTypesInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.WorkTypeTitle);

        bindingSet.Bind(workTypesInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.WorkTypeDropdown.SelectedOption)
            .TwoWay();
        
        bindingSet.Bind(workTypesDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.WorkTypeDropdown)
            .OneWay();
        
        bindingSet.Bind(workTypesDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.WorkTypeDropdown.SelectionChangedCommand);
        
        bindingSet.Bind(requestInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.RequestPlaceholder);

        // The request EditText has no key listener, so its text can only come from the view model
        // through this binding.
        bindingSet.Bind(requestInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.Request);
        
        bindingSet.Bind(copySystemsFromOrderCheckBox)
            .For(v => v.Text)
            .To(vm => vm.CopySystemsFromOrderTitle);

        bindingSet.Bind(copySystemsFromOrderCheckBox)
            .For(v => v.BindVisible())
            .To(vm => vm.ShouldDisplayCopySystems);

        bindingSet.Bind(copySystemsFromOrderCheckBox)
            .For(v => v.Checked)
            .To(vm => vm.CopySystemsFromOrder)
            .TwoWay();

        bindingSet.Bind(scheduleTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.ScheduleTitle);
        
        bindingSet.Bind(scheduleTextView)
            .For(v => v.Text)
            .To(vm => vm.Schedule);

        // Binds the fragment itself so that the view model's empty-schedule state reaches the
        // padding logic in the IsScheduleEmpty setter.
        bindingSet.Bind(this)
            .For(v => v.IsScheduleEmpty)
            .To(vm => vm.IsScheduleEmpty);
        
        // The add button uses the inverting converter and the clear button at 181 uses the plain
        // one. Both are bound to HasSchedule, so only one of the two buttons is visible at a time.
        bindingSet.Bind(addScheduleButton)
            .For(v => v.Visibility)
            .To(vm => vm.HasSchedule)
            .WithConversion<BoolVisibilityGoneInvertConverter>();
        
        bindingSet.Bind(addScheduleButton)
            .For(v => v.Text)
            .To(vm => vm.AddScheduleButtonTitle);
        
        bindingSet.Bind(clearScheduleButton)
            .For(v => v.Visibility)
            .To(vm => vm.HasSchedule)
            .WithConversion<BoolVisibilityGoneConverter>();
        
        bindingSet.Bind(clearScheduleButton)
            .For(v => v.Text)
            .To(vm => vm.ClearScheduleButtonText);
        
        bindingSet.Bind(clearScheduleButton)
            .For(v => v.BindClick())
            .To(vm => vm.ClearScheduleDateCommand);
        
        bindingSet.Bind(includeItemsTextView)
            .For(v => v.Text)
            .To(vm => vm.IncludeItemsTitle);
        
        bindingSet.Bind(itemsSelectedCountTextView)
            .For(v => v.Text)
            .To(vm => vm.IncludedSelectedItemsCountTitle);

        bindingSet.Bind(includeAllItemsSwitch)
            .For(v => v.Checked)
            .To(vm => vm.IncludeAllItems)
            .TwoWay();

        // The separator and the all-items layout share the same source and converter, so they
        // appear and disappear together.
        bindingSet.Bind(itemComponentSeparator)
            .For(v => v.Visibility)
            .To(vm => vm.HasIncludedItems)
            .WithConversion<BoolVisibilityGoneConverter>();
        
        bindingSet.Bind(allItemsLayout)
            .For(v => v.Visibility)
            .To(vm => vm.HasIncludedItems)
            .WithConversion<BoolVisibilityGoneConverter>();
        
        bindingSet.Bind(adapter)
            .For(v => v.Items)
            .To(vm => vm.ItemsCollection)
            .OneWay();
        
        bindingSet.Bind(createQuoteButton)
            .For(v => v.Text)
            .To(vm => vm.CreateButtonTitle);
        
        bindingSet.Bind(createQuoteButton)
            .For(v => v.BindClick())
            .To(vm => vm.CreateCommand);
    }

    protected override void InitView()
    {
        base.InitView();
        // GetDimension returns pixels as a float, and the cast truncates: 12.6 becomes 12.
        padding = (int)Resources!.GetDimension(Resource.Dimension.SmSpacing);
        InitToolbarContent();
        InitViewContent();
        InitInputLayouts();
        InitDropDowns();
        // The recycler view is set up last. Its adapter is built from ViewModel.ItemsCollection,
        // so the view model must already be present here.
        InitRecyclerView();
    }
    
    private void InitViewContent()
    {
        requestTappableLayout = View!.FindViewById<FrameLayout>(Resource.Id.order_create_fragment_request_tappable_layout)!;
        
        InitRequestInputEditText();
        
        copySystemsFromOrderCheckBox = View!.FindViewById<CheckBox>(Resource.Id.order_create_fragment_copy_systems_check_box)!;
        
        scheduleTitleTextView = View!.FindViewById<TextView>(Resource.Id.order_create_fragment_schedule_title_text_view)!;
        scheduleTextView = View.FindViewById<TextView>(Resource.Id.order_create_fragment_schedule_text_view)!;
        
        addScheduleButton = View.FindViewById<Button>(Resource.Id.order_create_fragment_add_schedule_date_button)!;
        // This handler is attached through the AddClickHandler extension with a 1000 ms delay
        // argument, not through the Click event. It is therefore not part of the
        // subscribe/unsubscribe pairs.
        addScheduleButton.AddClickHandler(HandleScheduleAddButtonClicked, delayMs: 1000);

        clearScheduleButton = View.FindViewById<Button>(Resource.Id.order_create_fragment_clear_schedule_button)!;
        allItemsLayout = View.FindViewById<View>(Resource.Id.order_create_fragment_all_items_layout)!;
        includeItemsTextView = View.FindViewById<TextView>(Resource.Id.base_order_create_fragment_include_items_text_view)!;
        itemsSelectedCountTextView = View.FindViewById<TextView>(Resource.Id.base_order_create_fragment_items_selected_count_text_view)!;
        includeAllItemsSwitch = View.FindViewById<Google.Android.Material.SwitchMaterial.SwitchMaterial>(Resource.Id.base_order_create_fragment_include_items_switch)!;
        itemComponentSeparator = View.FindViewById<View>(Resource.Id.base_order_create_fragment_items_component_separatorView)!;
        createQuoteButton = View.FindViewById<Button>(Resource.Id.base_order_create_fragment_create_quote_button)!;
    }

    private void InitToolbarContent()
    {
        toolbarTitleTextView = View!.FindViewById<TextView>(Resource.Id.toolbar_custom_title)!;
    }

    private void InitRecyclerView()
    {
        itemsRecyclerView = View!.FindViewById<RecyclerView>(Resource.Id.base_order_create_fragment_include_items_list)!;
        
        itemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        
        // The adapter receives the collection at construction and is also bound one-way to
        // ItemsCollection in DoBind.
        adapter = new CreateQuoteComponentsItemsAdapter(ViewModel.ItemsCollection);
        itemsRecyclerView.SetAdapter(adapter);
    }
    
    private void InitInputLayouts()
    {
        requestInputLayout = View!.FindViewById<TextInputLayout>(Resource.Id.order_create_fragment_request_text_input_layout)!;
    }
    
    private void InitDropDowns()
    {
        departmentsInputLayout = View!.FindViewById<TextInputLayout>(Resource.Id.order_create_fragment_department_text_input_layout)!;
        departmentsDropdownTextView = View!.FindViewById<AutoCompleteTextView>(Resource.Id.order_create_fragment_department_dropdown)!;
        // The adapter comes from the AutoCompleteTextView itself. The null-forgiving operator
        // assumes the layout has already attached one.
        departmentsDropdownItemsAdapter = departmentsDropdownTextView.GetDropdownItemsAdapter()!;
        
        workTypesInputLayout = View!.FindViewById<TextInputLayout>(Resource.Id.order_create_fragment_work_text_input_layout)!;
        workTypesDropdownTextView = View!.FindViewById<AutoCompleteTextView>(Resource.Id.order_create_fragment_work_dropdown)!;
        workTypesDropdownItemsAdapter = workTypesDropdownTextView.GetDropdownItemsAdapter()!;
    }
    
    /// <summary>
    /// If either picker is dismissed without a result, the method returns and no command runs. Both
    /// pickers open at the current time, and the date picker cannot go before today.
    /// </summary>
    private async void HandleScheduleAddButtonClicked()
    {
        var today = DateTime.Today;
        var getDateTask = await PickerDialog.DatePickerAsync(DateTime.Now, minDate: today);
        
        if(!getDateTask.HasResult) return;
        
        var getTimeTask = await PickerDialog.TimePickerAsync(DateTime.Now);
        if(!getTimeTask.HasResult ) return;
        
        // Date strips any time from the picked day before the picked time is added. A picked day
        // with 14:30:05 becomes that day at 14:30:05.
        var date = getDateTask.Result.Date
            .AddHours(getTimeTask.Result.Hour)
            .AddMinutes(getTimeTask.Result.Minute)
            .AddSeconds(getTimeTask.Result.Second);
            
        await ViewModel.AddScheduleDateCommand.ExecuteAsync(date);
    }

    private void RequestTappableLayoutOnClick(object sender, EventArgs e)
    {
        // Clearing focus on both dropdowns first means neither still holds focus when the request
        // field takes it.
        departmentsDropdownTextView.ClearFocus();
        workTypesDropdownTextView.ClearFocus();
        
        RequestInputEditTextRequestFocus();
        
        // The command is started but not awaited, so the click handler returns at once.
        ViewModel.ShowFullDescriptionCommand.ExecuteAsync(null);
    }

    private void InitRequestInputEditText()
    {
        requestInputEditText = View!.FindViewById<EditText>(Resource.Id.order_create_fragment_request_edit_text)!;
        
        // On Android, setting FocusableInTouchMode to true also makes the view focusable. The
        // field can therefore receive focus from code, while the hidden cursor and null
        // KeyListener stop any typing.
        requestInputEditText.Focusable = false;
        requestInputEditText.FocusableInTouchMode = true; 
        requestInputEditText.SetCursorVisible(false);
        requestInputEditText.KeyListener = null;
    }

    private void ViewModelOnTextModalSheetDismissed(object sender, EventArgs e)
    {
        // When the view model reports that the text sheet was dismissed, focus is taken off the
        // request field.
        RequestInputEditTextClearFocus();
    }

    private void RequestInputEditTextRequestFocus()
    {
        // The field is enabled first because a disabled view does not take focus.
        requestInputEditText.Enabled = true;
        requestInputEditText.RequestFocus();
    }

    private void RequestInputEditTextClearFocus()
    {
        requestInputEditText.ClearFocus();
    }
}
