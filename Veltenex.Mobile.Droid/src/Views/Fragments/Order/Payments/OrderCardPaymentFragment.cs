/*
 * Shows the order card-payment screen, with a manual entry form (amount, name, billing address,
 * city, state dropdown, zip, save and preferred options) and a stored-card panel; only one of the
 * two is visible at a time. InitView looks up every widget into fields, and DoBind then wires
 * those fields to OrderCardPaymentViewModel, so the lookups must come first. Navigation requests
 * from the view model open either a web-view payment page or a card picker. A successful-payment
 * message on the bus closes the screen by going back, and the subscription lasts until the
 * fragment is disposed.
 */
using System;
using System.Linq.Expressions;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.CheckBox;
using Google.Android.Material.TextField;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;
using Veltenex.Mobile.Droid.Converters;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.InputFilters;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Payments
{
	/// <summary>
	/// Host fragment for OrderCardPaymentViewModel; most behaviour lives in the bindings, with the
	/// view-model state deciding which panel is shown.
	/// </summary>
	public class OrderCardPaymentFragment : PaymentTypeBaseFragment<OrderCardPaymentViewModel>
	{
		private TextInputLayout amountInputLayout;
		private TextInputLayout nameOnCardInputLayout;
		private TextInputLayout billingAddressInputLayout;
		private TextInputLayout cityInputLayout;
		private TextInputLayout stateInputLayout;
		private AutoCompleteTextView stateDropdownTextView;
		private TextInputLayout zipInputLayout;
		private MaterialCheckBox saveCardForLaterCheckBox;
		private View setAsPreferredLayout;
		private TextView setAsPreferredTitleTextView;
		private TextView setAsPreferredDescriptionTextView;
		private MaterialCheckBox setAsPreferredCheckBox;
		private Button cardDetailsButton;

		private DropdownItemsAdapter stateDropdownItemsAdapter;

		private TextView fromCardTextView;
		private TextView orTextView;
		private Button payButton;
		private Button enterNewCardManuallyButton;
		private ImageView creditCardTypeImageView;
		private TextView cardholderNameTextView;
		private TextView numberTextView;
		private Button cardItemButton;

		private View fromInputLayoutView;
		private View fromCardLayoutView;

		/// <summary>
		/// Set by TinyIoC property injection; OnCreate uses it, so it must already be set by then.
		/// </summary>
		[TinyIoC.Inject]
		public global::Mobile.Core.Bus.BusManager BusManager { get; set; }

		protected override int ResourceLayoutId => Resource.Layout.fragment_order_card_payment;

		/// <summary>
		/// Gives the base class the amount field's inner EditText, the same control that
		/// InitInputLayouts formats as currency.
		/// </summary>
		protected override EditText AmountEditText => amountInputLayout.EditText;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Registered once per fragment instance; the handler pops this screen after any
			// successful order payment that is published on the bus.
			BusManager.Subscribe<OrderSuccessfulPaymentMessage>(this, OnSuccessfulPayment);
		}

		protected override void ViewModelCreated()
		{
			base.ViewModelCreated();

			// Error banners from the view model are placed in the layout's
			// success_banner_container view.
			ViewModel.ErrorBannerContainerIdentifier = Resource.Id.success_banner_container;
		}

		protected override void Dispose(bool disposing)
		{
			// Subscriptions are released only on an explicit Dispose, not on the finalizer path,
			// because managed objects may already be gone there.
			if (disposing)
			{
				global::Mobile.Core.Bus.BusManager.UnsubscribeAll(this);
			}

			base.Dispose(disposing);
		}

		protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object? navigationParam = null)
		{
			// The base handles routes first; this switch only adds the two payment-specific
			// destinations, and any other route gets nothing more here.
			base.OnNavigateRequested(navigationRoute, navigationParam);

			switch (navigationRoute)
			{
				case NavigationRoutes.OrderWebViewPayment:
					var webViewPaymentFragment = new WebViewPaymentFragment();
					// The parameter is attached to the fragment and also passed to
					// NavigateToFragment, so the target can read it either way.
					webViewPaymentFragment.AddNavigationParam(navigationParam);
					// Replaces content in the activity-level nav_host_container through
					// ParentFragmentManager, so the web page opens outside this fragment's own
					// container.
					NavigateToFragment(Resource.Id.nav_host_container, webViewPaymentFragment, navigationParam, ParentFragmentManager);

					break;

				case NavigationRoutes.OrderSelectCard:
					NavigateToClosableFragment(new OrderSelectCardFragment(), navigationParam);

					break;
			}
		}

		protected override void InitView()
		{
			// Field lookups must finish here before DoBind runs, because every binding reads these
			// fields. InitInputLayouts also reads ViewModel, so the view model must exist first.
			base.InitView();

			InitInputLayouts();
			InitDropDowns();
			InitSubLayouts();
			InitContent();
			InitFromCardContent();
		}

		protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderCardPaymentViewModel>, OrderCardPaymentViewModel> bindingSet)
		{
			base.DoBind(bindingSet);

			bindingSet.Bind(amountInputLayout).For(v => v.Hint).To(vm => vm.AmountTitle);
			bindingSet.Bind(amountInputLayout).For(v => v.EditText.Text).To(vm => vm.Amount).TwoWay();
			// IME action for the amount field depends on whether a stored card is selected;
			// BoolToImeOptionsConverter maps the flag to the option.
			bindingSet.Bind(amountInputLayout).For(v => v.EditText.ImeOptions).To(vm => vm.CurrentSelectedCardItem.HasValue).WithConversion<BoolToImeOptionsConverter>();

			bindingSet.Bind(nameOnCardInputLayout).For(v => v.Hint).To(vm => vm.NameOnCardTitle);
			bindingSet.Bind(nameOnCardInputLayout).For(v => v.EditText.Text).To(vm => vm.NameOnCard).TwoWay();

			bindingSet.Bind(billingAddressInputLayout).For(v => v.Hint).To(vm => vm.BillingAddressTitle);
			bindingSet.Bind(billingAddressInputLayout).For(v => v.EditText.Text).To(vm => vm.BillingAddress).TwoWay();

			bindingSet.Bind(cityInputLayout).For(v => v.Hint).To(vm => vm.CityTitle);
			bindingSet.Bind(cityInputLayout).For(v => v.EditText.Text).To(vm => vm.City).TwoWay();

			bindingSet.Bind(stateInputLayout).For(v => v.Hint).To(vm => vm.StateTitle);
			// The state field's text is kept in sync with the dropdown's SelectedOption, while the
			// adapter below gets the option list itself.
			bindingSet.Bind(stateInputLayout).For(v => v.EditText.Text).To(vm => vm.StateDropdown.SelectedOption).TwoWay();

			bindingSet.Bind(zipInputLayout).For(v => v.Hint).To(vm => vm.ZipTitle);
			bindingSet.Bind(zipInputLayout).For(v => v.EditText.Text).To(vm => vm.Zip).TwoWay();

			bindingSet.Bind(saveCardForLaterCheckBox).For(v => v.Text).To(vm => vm.SaveCardForLaterHint);
			bindingSet.Bind(saveCardForLaterCheckBox).For(v => v.Checked).To(vm => vm.SaveCardForLater).TwoWay();

			bindingSet.Bind(setAsPreferredTitleTextView).For(v => v.Text).To(vm => vm.SaveCardAsPreferredTitle);
			bindingSet.Bind(setAsPreferredDescriptionTextView).For(v => v.Text).To(vm => vm.SaveCardAsPreferredMessage);
			bindingSet.Bind(setAsPreferredCheckBox).For(v => v.Checked).To(vm => vm.SaveCardAsPreferred).TwoWay();
			// The preferred-card row appears only while "save card for later" is checked, so
			// unchecking it hides that choice.
			bindingSet.Bind(setAsPreferredLayout).For(v => v.BindVisible()).To(vm => vm.SaveCardForLater);

			bindingSet.Bind(cardDetailsButton).For(v => v.Text).To(vm => vm.PayButtonTitle);
			bindingSet.Bind(cardDetailsButton).For(v => v.BindClick()).To(vm => vm.PayCommand);

			// OneWay: the adapter shows the view model's StateDropdown collection, and picks go
			// back only through SelectionChangedCommand.
			bindingSet.Bind(stateDropdownItemsAdapter).For(v => v.Items).To(vm => vm.StateDropdown).OneWay();
			bindingSet.Bind(stateDropdownItemsAdapter).For(v => v.SelectionChangedCommand).To(vm => vm.StateDropdown.SelectionChangedCommand);

			bindingSet.Bind(fromCardTextView).For(v => v.Text).To(vm => vm.FromCardTitle);
			bindingSet.Bind(orTextView).For(v => v.Text).To(vm => vm.OrTitle);

			bindingSet.Bind(payButton).For(v => v.Text).To(vm => vm.PayWithCardButtonTitle);
			bindingSet.Bind(payButton).For(v => v.BindClick()).To(vm => vm.PayWithStoredCardCommand);

			bindingSet.Bind(enterNewCardManuallyButton).For(v => v.Text).To(vm => vm.EnterCardManuallyTitle);
			bindingSet.Bind(enterNewCardManuallyButton).For(v => v.BindClick()).To(vm => vm.EnterNewCardManuallyCommand);

			// These two bindings switch panels together. When CurrentSelectedCardItem has a value,
			// the manual form is hidden and the stored-card panel is shown; with no value, the
			// reverse.
			bindingSet.Bind(fromInputLayoutView).For(v => v.BindHidden()).To(vm => vm.CurrentSelectedCardItem.HasValue);
			bindingSet.Bind(fromCardLayoutView).For(v => v.BindVisible()).To(vm => vm.CurrentSelectedCardItem.HasValue);

			bindingSet.Bind(cardItemButton).For(v => v.BindClick()).To(vm => vm.SelectCardCommand);

			// The card-type icon comes from CreditCardTypeToDrawableIdConverter, which turns the
			// selected card's Type into a drawable resource id.
			bindingSet.Bind(creditCardTypeImageView).For(v => v.BindDrawableId()).To(vm => vm.CurrentSelectedCardItem.Type).WithConversion<CreditCardTypeToDrawableIdConverter>();
			bindingSet.Bind(cardholderNameTextView).For(v => v.Text).To(vm => vm.CurrentSelectedCardItem.CardholderName);
			bindingSet.Bind(numberTextView).For(v => v.Text).To(vm => vm.CurrentSelectedCardItem.Number);
		}

		private void InitInputLayouts()
		{
			amountInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.amount_input_layout)!;
			// Currency formatting uses Constants.PaymentCulture rather than the device locale, so
			// typed amounts follow the payment culture.
			amountInputLayout.EditText.FormatAsCurrency(Constants.PaymentCulture);

			nameOnCardInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.name_on_card_input_layout)!;
			billingAddressInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.billing_address_input_layout)!;
			cityInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.city_input_layout)!;

			zipInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.zip_input_layout)!;
			// Keystrokes that break ViewModel.ZipCodePattern are blocked as they are typed, so the
			// pattern must be valid before InitView runs.
			zipInputLayout?.EditText?.SetFilters(new IInputFilter[] { new RegexInputFilter(ViewModel.ZipCodePattern) });
		}

		private void InitContent()
		{
			saveCardForLaterCheckBox = View.FindViewById<MaterialCheckBox>(Resource.Id.save_card_for_later_check_box)!;

			setAsPreferredLayout = View.FindViewById<View>(Resource.Id.save_card_as_preferred_layout)!;
			// Tapping anywhere on the row flips SaveCardAsPreferred, and the two-way checkbox
			// binding then shows the new state.
			setAsPreferredLayout.AddClickHandler(HandleSetSsPreferredContainerClicked);
			setAsPreferredTitleTextView = View.FindViewById<TextView>(Resource.Id.save_card_as_preferred_title_text_view)!;
			setAsPreferredDescriptionTextView = View.FindViewById<TextView>(Resource.Id.save_card_as_preferred_description_text_view)!;
			setAsPreferredCheckBox = View.FindViewById<MaterialCheckBox>(Resource.Id.save_card_as_preferred_check_box)!;

			cardDetailsButton = View.FindViewById<Button>(Resource.Id.card_details_button)!;
		}

		private void InitFromCardContent()
		{
			fromCardTextView = View.FindViewById<TextView>(Resource.Id.from_card_text_view)!;
			orTextView = View.FindViewById<TextView>(Resource.Id.or_text_view)!;
			payButton = View.FindViewById<Button>(Resource.Id.pay_button)!;
			enterNewCardManuallyButton = View.FindViewById<Button>(Resource.Id.enter_new_card_manually_button)!;

			creditCardTypeImageView = View.FindViewById<ImageView>(Resource.Id.credit_card_type_image_view)!;
			cardholderNameTextView = View.FindViewById<TextView>(Resource.Id.cardholder_name_text_view)!;
			numberTextView = View.FindViewById<TextView>(Resource.Id.number_text_view)!;
			cardItemButton = View.FindViewById<Button>(Resource.Id.card_item_button)!;
		}

		private void InitSubLayouts()
		{
			fromInputLayoutView = View.FindViewById<View>(Resource.Id.from_input_layout)!;
			fromCardLayoutView = View.FindViewById<View>(Resource.Id.from_card_layout)!;
		}

		private void InitDropDowns()
		{
			stateInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.state_input_layout)!;
			stateDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.state_edit_text)!;
			// The adapter is taken from the AutoCompleteTextView so DoBind can bind the state list
			// and selection command to it.
			stateDropdownItemsAdapter = stateDropdownTextView.GetDropdownItemsAdapter();
		}

		/// <summary>
		/// Toggles the view-model flag rather than the checkbox, so the binding keeps the UI and
		/// the model in agreement.
		/// </summary>
		private void HandleSetSsPreferredContainerClicked() => ViewModel.SaveCardAsPreferred = !ViewModel.SaveCardAsPreferred;

		/// <summary>
		/// The message contents are ignored; any successful payment returns to the previous screen.
		/// </summary>
		private void OnSuccessfulPayment(OrderSuccessfulPaymentMessage obj) => ExecuteGoBackCommand();
	}
}
