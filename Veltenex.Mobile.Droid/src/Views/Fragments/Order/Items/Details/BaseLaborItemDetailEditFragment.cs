/*
 * Sets up the Android edit screen for a labor item: it finds the employee dropdown, date, start
 * and end time fields, the duration and billable duration inputs, and the fields the base class
 * declares. It then wraps the numeric inputs in decimal format controllers and binds everything to
 * a labor view model. InitView assigns every view and controller field, and DoBind reads those
 * fields, so the fields must be set before the bindings are built.
 */
using System.Linq.Expressions;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

/// <summary>
/// Generic over the view model so the bindings below can reach labor-specific members such as
/// EmployeeDropdown and the picker commands.
/// </summary>
public abstract class BaseLaborItemDetailEditFragment<T> : BaseOrderItemDetailEditFragment<T>
    where T : LaborItemDetailEditViewModel
{
    private TextInputLayout laborEmployeeInputLayout;
    private AutoCompleteTextView laborEmployeeDropdownTextView;
    private DropdownItemsAdapter laborEmployeeDropdownItemsAdapter;

    private TextInputLayout laborDurationInputLayout;

    private TextInputLayout laborBillableDurationInputLayout;

    private TextInputLayout laborDateInputLayout;
    private AutoCompleteTextView laborDatePicker;

    private TextInputLayout laborStartTimeInputLayout;
    private AutoCompleteTextView laborStartTimePicker;

    private TextInputLayout laborEndTimeInputLayout;
    private AutoCompleteTextView laborEndTimePicker;

    /// <summary>
    /// Created in InitViewContent from each duration layout's EditText and bound two-way to the
    /// view model's duration values; they stay null when the layout or its EditText is absent.
    /// </summary>
    private SmEditTextDecimalFormatController DurationController;
    private SmEditTextDecimalFormatController BillableDurationController;

    /// <summary>
    /// The base setup runs first, and the view lookups follow it.
    /// </summary>
    protected override void InitView()
    {
        base.InitView();

        InitToolbarContent();

        InitViewContent();

        InitDropdownLayouts();
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<T>, T> bindingSet)
    {
        // Labor bindings are added to the same set the base populated, so both sets of bindings
        // exist side by side.
        base.DoBind(bindingSet);

        // For each field, the layout hint comes from a view-model string and the layout's EditText
        // text from a value. The employee adapter's items come one-way from EmployeeDropdown, and
        // its selection command goes to the dropdown's own command. The date and time fields show
        // formatted strings, while a click on their inner AutoCompleteTextView runs the matching
        // Open…PickerCommand. Durations use TwoWay, so edits made through the format controllers
        // flow back into DurationValue and BillableDurationValue.
        bindingSet.Bind(laborEmployeeInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.EmployeeString)

            .Bind(laborEmployeeInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.EmployeeDropdown.SelectedOption)

            .Bind(laborEmployeeDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.EmployeeDropdown)
            .OneWay()

            .Bind(laborEmployeeDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.EmployeeDropdown.SelectionChangedCommand)

            .Bind(laborDateInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.DateString)

            .Bind(laborDatePicker)
            .For(v => v.BindClick())
            .To(vm => vm.OpenDatePickerCommand)

            .Bind(laborDateInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.DateFormatted)

            .Bind(laborStartTimeInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.StartTimeString)

            .Bind(laborStartTimePicker)
            .For(v => v.BindClick())
            .To(vm => vm.OpenStartTimePickerCommand)

            .Bind(laborStartTimeInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.StartTimeFormatted)

            .Bind(laborEndTimeInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.StopTimeString)

            .Bind(laborEndTimePicker)
            .For(v => v.BindClick())
            .To(vm => vm.OpenStopTimePickerCommand)

            .Bind(laborEndTimeInputLayout)
            .For(v => v.EditText!.Text)
            .To(vm => vm.StopTimeFormatted)

            .Bind(laborDurationInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.DurationString)

            .Bind(DurationController)
            .For(c => c.Number)
            .To(vm => vm.DurationValue)
            .TwoWay()

            .Bind(laborBillableDurationInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.BillableDurationString)

            .Bind(BillableDurationController)
            .For(c => c.Number)
            .To(vm => vm.BillableDurationValue)
            .TwoWay()
        ;
    }

    private void InitViewContent()
    {
        // Several targets here are inherited fields, such as the item number, description, price
        // and extended price fields. Pointing them at this layout's labor-specific ids lets
        // base-class logic act on this screen's views.
        itemNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_textInputLayout_itemNumber);

        descriptionInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_textInputLayout_laborItemDescription);

        laborDurationInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_become_textInputLayout_laborDuration);
        // Durations use FormatAsDecimal(6, 5), while the price field below uses (6, 2). The
        // null-conditional chain yields a null controller instead of throwing when the view is
        // missing.
        DurationController = laborDurationInputLayout?.EditText?.FormatAsDecimal(6, 5);

        descriptionEditText = View.FindViewById<TextInputEditText>(Resource.Id.id_util_textInputEditText_laborItemDescription);

        laborBillableDurationInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_become_textInputLayout_laborBillableDuration);
        BillableDurationController = laborBillableDurationInputLayout?.EditText?.FormatAsDecimal(6, 5);

        priceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_textInputLayout_laborPrice);
        // PriceController is inherited, so the base class's price handling uses a controller built
        // on the labor price field.
        PriceController = priceInputLayout?.EditText?.FormatAsDecimal(6, 2);

        extendedPriceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_textInputLayout_itemExtendedPrice);

        laborDateInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_become_textInputLayout_laborDate);
        // Each date or time field is looked up twice: the layout carries the hint and text, and
        // the AutoCompleteTextView inside it receives the click binding.
        laborDatePicker = View.FindViewById<AutoCompleteTextView>(Resource.Id.id_util_become_textInputEditText_laborDate);

        laborStartTimeInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_become_textInputLayout_startTime);
        laborStartTimePicker = View.FindViewById<AutoCompleteTextView>(Resource.Id.id_util_become_textInputEditText_startTime);

        laborEndTimeInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_become_textInputLayout_endTime);
        laborEndTimePicker = View.FindViewById<AutoCompleteTextView>(Resource.Id.id_util_become_textInputEditText_endTime);
    }

    private void InitDropdownLayouts()
    {
        laborEmployeeInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_become_textInputLayout_laborEmployees);
        laborEmployeeDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.id_util_become_autoCompleteTextView_laborEmployees);
        // The adapter is taken from the text view itself, so DoBind can push the employee options
        // into it and receive selection changes from it.
        laborEmployeeDropdownItemsAdapter = laborEmployeeDropdownTextView.GetDropdownItemsAdapter();

        // The system and job dropdown fields are inherited and are filled in with the same
        // three-step lookup as the employee dropdown.
        systemInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_textInputLayout_system);
        systemDropdownTextView = View.FindViewById<MaterialAutoCompleteTextView>(Resource.Id.id_util_autoCompleteTextView_system);
        systemDropdownItemsAdapter = systemDropdownTextView.GetDropdownItemsAdapter();

        jobInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.id_util_textInputLayout_job);
        jobDropdownTextView = View.FindViewById<MaterialAutoCompleteTextView>(Resource.Id.id_util_autoCompleteTextView_job);
        jobDropdownItemsAdapter = jobDropdownTextView.GetDropdownItemsAdapter();
    }
}
