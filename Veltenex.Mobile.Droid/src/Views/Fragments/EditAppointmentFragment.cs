/*
 * Shows an appointment edit form with contact name, phone and a type dropdown, plus a save button
 * in the toolbar. All of these are bound to the view model. The phone field is reformatted after
 * every edit.
 */
using Android.Text;
using Android.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments;

public class EditAppointmentFragment : SMBaseClosableFragment<EditAppointmentViewModel>
{
    private TextView toolbarTitleTextView;
    private MaterialButton saveButton;

    private TextInputLayout contactPhoneInputLayout;
    private TextInputLayout contactNameInputLayout;
    private EditText phoneEditText;
    private TextInputLayout typeInputLayout;
    private AutoCompleteTextView typesDropdownTextView;
    private DropdownItemsAdapter typesDropdownItemsAdapter;

    protected override int ResourceLayoutId => Resource.Layout.fragment_edit_appointment;

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<EditAppointmentViewModel>, EditAppointmentViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(this.toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        bindingSet.Bind(this.saveButton)
            .For(v => v.BindClick())
            .To(vm => vm.SaveCommand);

        bindingSet.Bind(this.saveButton)
            .For(v => v.Text)
            .To(vm => vm.SaveTitle);

        bindingSet.Bind(this.contactNameInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.ContactNameTitle);

        bindingSet.Bind(this.contactNameInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.ContactName)
            .TwoWay();

        bindingSet.Bind(this.contactPhoneInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.PhoneTitle);

        bindingSet.Bind(this.contactPhoneInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.Phone)
            .TwoWay();

        bindingSet.Bind(this.typeInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.TypeTitle);

        // The field's text follows the dropdown's SelectedOption. The adapter's item list is bound
        // one way from TypesDropdown, and user picks are routed to that dropdown's
        // SelectionChangedCommand.
        bindingSet.Bind(this.typesDropdownTextView)
            .For(v => v.Text)
            .To(vm => vm.TypesDropdown.SelectedOption);

        bindingSet.Bind(this.typesDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.TypesDropdown)
            .OneWay();

        bindingSet.Bind(this.typesDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.TypesDropdown.SelectionChangedCommand);
    }

    protected override void InitView()
    {
        base.InitView();

        this.InitToolbarContent();
        this.InitViewContent();
    }

    private void InitViewContent()
    {
        this.contactNameInputLayout = this.View!.FindViewById<TextInputLayout>(Resource.Id.editAppointment_contactName_inputLayout)!;

        this.contactPhoneInputLayout = this.View!.FindViewById<TextInputLayout>(Resource.Id.editAppointment_contactPhone_inputLayout)!;
        this.phoneEditText = this.View!.FindViewById<EditText>(Resource.Id.editAppointment_contactPhone_editText)!;
        // The listener is attached once here, at view creation, and stays for the life of this
        // EditText.
        this.phoneEditText.AfterTextChanged += this.OnPhoneEditTextAfterTextChanged;

        this.typeInputLayout = this.View!.FindViewById<TextInputLayout>(Resource.Id.editAppointment_type_inputLayout)!;
        this.typesDropdownTextView = this.View!.FindViewById<AutoCompleteTextView>(Resource.Id.editAppointment_typesDropdown_autoCompleteTextView)!;
        // The adapter is taken from the dropdown view so DoBind can bind its items and selection
        // command.
        this.typesDropdownItemsAdapter = this.typesDropdownTextView.GetDropdownItemsAdapter();
    }

    private void InitToolbarContent()
    {
        this.toolbarTitleTextView = this.View!.FindViewById<TextView>(Resource.Id.toolbar_title_textView)!;
        // The save button lives in the toolbar, not the content view. If Toolbar is null, the
        // null-conditional leaves the field null despite the ! operator.
        this.saveButton = this.Toolbar?.FindViewById<MaterialButton>(Resource.Id.toolbar_menu_save_button)!;
    }

    private void OnPhoneEditTextAfterTextChanged(object? sender, AfterTextChangedEventArgs e)
    {
        // The handler detaches itself while formatting, because rewriting the text raises
        // AfterTextChanged again and would otherwise re-enter this method on every formatted
        // write. It reattaches once the new text is in place.
        this.phoneEditText.AfterTextChanged -= this.OnPhoneEditTextAfterTextChanged;
        this.phoneEditText.FormatAsPhoneNumber(e.Editable!.ToString());
        this.phoneEditText.AfterTextChanged += this.OnPhoneEditTextAfterTextChanged;
    }
}
