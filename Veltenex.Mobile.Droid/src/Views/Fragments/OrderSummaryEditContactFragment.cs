/*
 * A screen for editing an order's contact details: first name, last name, email, and two phone
 * numbers, each with a type chosen from a dropdown. InitView looks up the layouts, gets the
 * dropdown adapters and attaches phone-formatting handlers to both phone fields. DoBind then links
 * those views to the view model: text fields two-way, labels and dropdown items one-way, and the
 * save button to SaveCommand. DoBind reads the fields that InitView fills, so the lookups have to
 * run before the bindings are set up.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Extensions;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    /// <summary>
    /// Closable fragment typed on OrderSummaryEditContactViewModel; that view model holds the state
    /// and the save logic.
    /// </summary>
    public class OrderSummaryEditContactFragment : SMBaseClosableFragment<OrderSummaryEditContactViewModel>
    {
        private TextView toolbarTitleTextView;
        private MaterialButton saveButton;
        private TextInputLayout contactFirstNameInputLayout;
        private TextInputLayout contactLastNameInputLayout;
        private TextInputLayout contactEmailInputLayout;
        private TextInputLayout phone1TypeInputLayout;
        private AutoCompleteTextView phone1DropdownTextView;
        private TextInputLayout phone2TypeInputLayout;
        private AutoCompleteTextView phone2DropdownTextView;
        /// <summary>
        /// Adapters taken from the two dropdown text views; DoBind feeds their item lists and
        /// selection commands from the view model.
        /// </summary>
        private DropdownItemsAdapter phone1DropdownItemsAdapter;
        private DropdownItemsAdapter phone2DropdownItemsAdapter;
        private TextInputLayout phone1InputLayout;
        private EditText phone1EditText;
        private TextInputLayout phone2InputLayout;
        private EditText phone2EditText;
        private DropdownItemsCollection phone1TypeDropdown;
        private DropdownItemsCollection phone2TypeDropdown;

        /// <summary>
        /// Backing field for IsEmailInvalid, set only through the property so the email error
        /// display stays in step with it.
        /// </summary>
        private bool isEmailInvalid;

        protected override int ResourceLayoutId
        {
            get { return Resource.Layout.fragment_order_summary_edit_contact; }
        }

        /// <summary>
        /// Target of a one-way binding from the view model's IsEmailInvalid. The setter turns the
        /// email field's error state on or off rather than just storing the flag.
        /// </summary>
        public bool IsEmailInvalid
        {
            get => isEmailInvalid;
            set
            {
                isEmailInvalid = value;

                if (isEmailInvalid)
                {
                    contactEmailInputLayout.ErrorEnabled = true;
                    // The message is read from the view model only when the flag is set to true.
                    // If EmailValidationMessage changes while the flag stays true, the shown text
                    // is not refreshed.
                    contactEmailInputLayout.Error = ViewModel.EmailValidationMessage;
                }
                else
                {
                    contactEmailInputLayout.ErrorEnabled = false;
                    // Disabling the error and nulling its text together clear both the message and
                    // the error state from the email layout.
                    contactEmailInputLayout.Error = null;
                }
            }
        }

        /// <summary>
        /// Each text field gets two bindings: a hint bound to a title string, and its inner
        /// EditText bound two-way to the value. Typing updates the view model, and changes made in
        /// the view model refill the field.
        /// </summary>
        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<OrderSummaryEditContactViewModel>, OrderSummaryEditContactViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title);
            
            bindingSet.Bind(saveButton)
                .For(v => v.BindClick())
                .To(vm => vm.SaveCommand);

            bindingSet.Bind(saveButton)
                .For(v => v.Text)
                .To(vm => vm.SaveButtonTitle);

            bindingSet.Bind(contactFirstNameInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.FirstNameTitle);

            bindingSet.Bind(contactFirstNameInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.FirstName)
                .TwoWay();
            
            bindingSet.Bind(contactLastNameInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.LastNameTitle);

            bindingSet.Bind(contactLastNameInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.LastName)
                .TwoWay();
            
            bindingSet.Bind(contactEmailInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.EmailTitle);

            bindingSet.Bind(contactEmailInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Email)
                .TwoWay();
            
            // Binds to the fragment itself, so a change in the view model's IsEmailInvalid runs
            // the setter above. OneWay because the fragment never reports validity back.
            bindingSet.Bind(this)
                .For(v => v.IsEmailInvalid)
                .To(vm => vm.IsEmailInvalid)
                .OneWay();

            bindingSet.Bind(phone1TypeInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.TypeTitle);

            // The type field shows the dropdown's SelectedOption two-way. The adapter bound
            // further down supplies the options and reports a pick through
            // SelectionChangedCommand.
            bindingSet.Bind(phone1TypeInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Phone1TypeDropdown.SelectedOption)
                .TwoWay();

            bindingSet.Bind(phone2TypeInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.TypeTitle);

            bindingSet.Bind(phone2TypeInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Phone2TypeDropdown.SelectedOption)
                .TwoWay();
            
            bindingSet.Bind(phone1InputLayout)
                .For(v => v.Hint)
                .To(vm => vm.PhoneTitle);

            bindingSet.Bind(phone1InputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Phone1)
                .TwoWay();

            bindingSet.Bind(phone2InputLayout)
                .For(v => v.Hint)
                .To(vm => vm.PhoneTitle);

            bindingSet.Bind(phone2InputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Phone2)
                .TwoWay();

            // The item list flows only from the view model's Phone1TypeDropdown collection into
            // the adapter.
            bindingSet.Bind(phone1DropdownItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.Phone1TypeDropdown)
                .OneWay();

            // A pick in the phone 1 dropdown runs the view model's selection command.
            bindingSet.Bind(phone1DropdownItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.Phone1TypeDropdown.SelectionChangedCommand);

            bindingSet.Bind(phone2DropdownItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.Phone2TypeDropdown)
                .OneWay();

            bindingSet.Bind(phone2DropdownItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.Phone2TypeDropdown.SelectionChangedCommand);
        }

        /// <summary>
        /// Calls the base first, then finds the toolbar views, the contact fields and the phone
        /// views in that order.
        /// </summary>
        protected override void InitView()
        {
            base.InitView();
            
            InitToolbarContent();
            InitViewContent();
            InitPhonesLayouts();
        }

        private void InitToolbarContent()
        {
            // The title is looked up in the fragment's own view, but the save button is looked up
            // in Toolbar. If Toolbar is null, saveButton stays null.
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.view_toolbar_title_textview);
            saveButton = Toolbar?.FindViewById<MaterialButton>(Resource.Id.view_toolbar_save_button);
        }

        private void InitViewContent()
        {
            contactFirstNameInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_contact_first_name_text_input_layout);
            contactLastNameInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_contact_last_name_text_input_layout);
            contactEmailInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_contact_email_text_input_layout);
        }

        private void InitPhonesLayouts()
        {
            phone1TypeInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_phone1_type_input_layout);
            phone1DropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.fragment_order_summary_edit_phone1_type_dropdown_textview);
            // The adapter comes from the AutoCompleteTextView through an extension method, so the
            // view must be found first.
            phone1DropdownItemsAdapter = phone1DropdownTextView.GetDropdownItemsAdapter();

            phone2TypeInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_phone2_type_input_layout);
            phone2DropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.fragment_order_summary_edit_phone2_type_dropdown_textview);
            phone2DropdownItemsAdapter = phone2DropdownTextView.GetDropdownItemsAdapter();
            
            phone1InputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_phone1_input_layout);
            phone1EditText = View.FindViewById<EditText>(Resource.Id.fragment_order_summary_edit_phone1_input_edittext);
            // From here on, every edit to phone 1 passes through the formatting handler.
            phone1EditText.AfterTextChanged += OnPhone1EditTextAfterTextChanged;

            phone2InputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_order_summary_edit_phone2_input_layout);
            phone2EditText = View.FindViewById<EditText>(Resource.Id.fragment_order_summary_edit_phone2_input_edittext);
            phone2EditText.AfterTextChanged += OnPhone2EditTextAfterTextChanged;
        }

        /// <summary>
        /// If FormatAsPhoneNumber writes text back into the field, that write would raise
        /// AfterTextChanged again. Detaching the handler first prevents it from calling itself over
        /// and over, and reattaching it readies it for the next edit.
        /// </summary>
        private void OnPhone1EditTextAfterTextChanged(object? sender, Android.Text.AfterTextChangedEventArgs e)
        {
            phone1EditText.AfterTextChanged -= OnPhone1EditTextAfterTextChanged;

            // Passes the field's full current text, not just the changed characters, so formatting
            // always works on the whole number.
            phone1EditText.FormatAsPhoneNumber(e.Editable.ToString());

            phone1EditText.AfterTextChanged += OnPhone1EditTextAfterTextChanged;
        }
        
        /// <summary>
        /// Same detach, format and reattach sequence as for phone 1, applied to the second phone
        /// field.
        /// </summary>
        private void OnPhone2EditTextAfterTextChanged(object? sender, Android.Text.AfterTextChangedEventArgs e)
        {
            phone2EditText.AfterTextChanged -= OnPhone2EditTextAfterTextChanged;

            phone2EditText.FormatAsPhoneNumber(e.Editable.ToString());

            phone2EditText.AfterTextChanged += OnPhone2EditTextAfterTextChanged;
        }
    }
}
