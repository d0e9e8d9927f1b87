/*
 * Android screen for creating or editing an order system. It looks up its toolbar title, two
 * buttons, five text inputs and two dropdowns from the inflated layout and binds them to
 * CreateOrEditOrderSystemViewModel. DoBind reads the fields that the Init helpers fill, so those
 * lookups must have run before binding. Plain text inputs sync both ways, while the manufacturer
 * and type inputs only show the view model's selected option and report new picks through their
 * dropdown adapters.
 */
using Android.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Systems
{
	/// <summary>
	/// The base class supplies View, Toolbar and the closable-fragment behaviour. This class only
	/// adds its own view lookups and bindings.
	/// </summary>
	public class CreateOrEditOrderSystemFragment : SMBaseClosableFragment<CreateOrEditOrderSystemViewModel>
	{
		private TextView toolbarTitleTextView;
		private MaterialButton saveButton;
		private MaterialButton addToOrderButton;
		private TextInputLayout systemNumberInputLayout;
		private TextInputLayout descriptionInputLayout;
		private TextInputLayout modelNumberInputLayout;
		private TextInputLayout serialNumberInputLayout;
		private TextInputLayout locationInputLayout;
		private TextInputLayout manufacturersInputLayout;
		private AutoCompleteTextView manufacturersDropdownTextView;
		private TextInputLayout typesInputLayout;
		private AutoCompleteTextView typesDropdownTextView;
		/// <summary>
		/// These adapters come from the dropdown text views and are what the dropdown bindings
		/// target, not the text views themselves.
		/// </summary>
		private DropdownItemsAdapter manufacturersItemsAdapter;
		private DropdownItemsAdapter typesDropdownItemsAdapter;

		/// <summary>
		/// Layout that the base class inflates into View, which every FindViewById call below
		/// searches.
		/// </summary>
		protected override int ResourceLayoutId => Resource.Layout.fragment_order_system_create_or_edit_content;

		protected override void InitView()
		{
			base.InitView();
			InitToolbarContent();
			InitViewContent();
			InitDropdowns();
		}

		protected override void DoBind(BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<CreateOrEditOrderSystemViewModel>, CreateOrEditOrderSystemViewModel> bindingSet)
		{
			base.DoBind(bindingSet);

			// Each control usually gets several bindings: text, click command and visibility for
			// buttons, and hint plus text for inputs.
			bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
			bindingSet.Bind(saveButton).For(v => v.BindClick()).To(vm => vm.SaveEditedSystemCommand);
			bindingSet.Bind(saveButton).For(v => v.Text).To(vm => vm.SaveTitle);
			bindingSet.Bind(saveButton).For(v => v.BindVisible()).To(vm => vm.IsSaveButtonVisible);
			bindingSet.Bind(addToOrderButton).For(v => v.BindClick()).To(vm => vm.AddNewSystemCommand);
			bindingSet.Bind(addToOrderButton).For(v => v.Text).To(vm => vm.AddToOrderButtonTitle);
			bindingSet.Bind(addToOrderButton).For(v => v.BindVisible()).To(vm => vm.IsAddToOrderButtonVisible);

			bindingSet.Bind(systemNumberInputLayout).For(v => v.Hint).To(vm => vm.SystemNumberTitle);
			// TwoWay makes typing flow back into the view model. For example, typing "12" into the
			// field sets SystemNumber to "12", and a later change to SystemNumber replaces the
			// field text.
			bindingSet.Bind(systemNumberInputLayout).For(v => v.EditText.Text).To(vm => vm.SystemNumber).TwoWay();
			bindingSet.Bind(descriptionInputLayout).For(v => v.Hint).To(vm => vm.DescriptionTitle);
			bindingSet.Bind(descriptionInputLayout).For(v => v.EditText.Text).To(vm => vm.Description).TwoWay();
			bindingSet.Bind(modelNumberInputLayout).For(v => v.Hint).To(vm => vm.ModelTitle);
			bindingSet.Bind(modelNumberInputLayout).For(v => v.EditText.Text).To(vm => vm.ModelNumber).TwoWay();
			bindingSet.Bind(serialNumberInputLayout).For(v => v.Hint).To(vm => vm.SerialNumberTitle);
			bindingSet.Bind(serialNumberInputLayout).For(v => v.EditText.Text).To(vm => vm.SerialNumber).TwoWay();
			bindingSet.Bind(locationInputLayout).For(v => v.Hint).To(vm => vm.LocationTitle);
			bindingSet.Bind(locationInputLayout).For(v => v.EditText.Text).To(vm => vm.Location).TwoWay();

			bindingSet.Bind(manufacturersInputLayout).For(v => v.Hint).To(vm => vm.ManufacturerTitle);
			// OneWay only, so the field shows ManufacturerDropdown.SelectedOption but typing here
			// is not written back. A user's pick reaches the view model through the adapter's
			// SelectionChangedCommand bound below.
			bindingSet.Bind(manufacturersInputLayout).For(v => v.EditText.Text).To(vm => vm.ManufacturerDropdown.SelectedOption).OneWay();

			bindingSet.Bind(typesInputLayout).For(v => v.Hint).To(vm => vm.TypeTitle);
			bindingSet.Bind(typesInputLayout).For(v => v.EditText.Text).To(vm => vm.TypesDropdown.SelectedOption).OneWay();

			// The adapter's Items is bound to the dropdown object itself rather than to one of its
			// properties.
			bindingSet.Bind(manufacturersItemsAdapter).For(v => v.Items).To(vm => vm.ManufacturerDropdown).OneWay();
			bindingSet.Bind(manufacturersItemsAdapter).For(v => v.SelectionChangedCommand).To(vm => vm.ManufacturerDropdown.SelectionChangedCommand);

			bindingSet.Bind(typesDropdownItemsAdapter).For(v => v.Items).To(vm => vm.TypesDropdown).OneWay();
			bindingSet.Bind(typesDropdownItemsAdapter).For(v => v.SelectionChangedCommand).To(vm => vm.TypesDropdown.SelectionChangedCommand);
		}

		private void InitViewContent()
		{
			systemNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.system_number_input_layout);
			descriptionInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.description_input_layout);
			modelNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.model_number_input_layout);
			serialNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.serial_number_input_layout);
			locationInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.location_input_layout);
			// The add button is found in the content view, unlike saveButton, which is looked up
			// in the toolbar.
			addToOrderButton = View.FindViewById<MaterialButton>(Resource.Id.add_to_order_button);
		}

		private void InitDropdowns()
		{
			manufacturersInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.manufacturer_dropdown_input_layout);
			manufacturersDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.manufacturer_dropdown_text_view);
			// The adapter is taken from the text view just found, so this lookup must come after
			// it.
			manufacturersItemsAdapter = manufacturersDropdownTextView.GetDropdownItemsAdapter();

			typesInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.types_dropdown_input_layout);
			typesDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.types_dropdown_text_view);
			typesDropdownItemsAdapter = typesDropdownTextView.GetDropdownItemsAdapter();
		}

		private void InitToolbarContent()
		{
			toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);
			// The null-conditional means saveButton stays null when there is no Toolbar, instead
			// of throwing here.
			saveButton = Toolbar?.FindViewById<MaterialButton>(Resource.Id.save_button);
		}
	}
}
