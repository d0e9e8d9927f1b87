/*
 * Shows a check payment form with amount, check number and reference memo fields, a pay button and
 * a process-check button, all tied to OrderCheckPaymentViewModel. InitView looks the views up into
 * fields, and DoBind then binds their hints, texts and clicks to view-model titles, values and
 * commands, with the three text fields kept in sync both ways. When a navigation to the
 * ProcessCheck route is requested, the fragment opens ProcessCheckActivity and passes it the
 * balance due.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Attributes;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class OrderCheckPaymentFragment : PaymentTypeBaseFragment<OrderCheckPaymentViewModel>
    {
        private TextInputLayout amountInputLayout;
        private TextInputLayout checkNumberInputLayout;
        private TextInputLayout referenceMemoInputLayout;
        private Button payButton;
        private Button processCheckButton;
        private TextView recordCheckDetailsTextView;
        private OrderNewPaymentFragment parentFragment;

        protected override int ResourceLayoutId => Resource.Layout.fragment_order_check_payment;

        /// <summary>
        /// Reads the amount layout's EditText, so this property returns a usable value only after
        /// InitInputLayouts has assigned amountInputLayout.
        /// </summary>
        protected override EditText AmountEditText => amountInputLayout.EditText;

        /// <summary>
        /// The base class handles the route first; only ProcessCheck gets extra handling here, and
        /// every other route gets just the base behavior.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);
            switch (navigationRoute)
            {
                case NavigationRoutes.ProcessCheck:
                    Intent intent = new(Activity, typeof(ProcessCheckActivity));
                    // The balance due is stored as a double extra under ExtraId.BalanceDueKey, so
                    // ProcessCheckActivity has to read it back as a double.
                    intent.PutExtra(ExtraId.BalanceDueKey, (double)ViewModel.Param.BalanceDue);
                    StartActivity(intent);
                    break;
            }
        }

        /// <summary>
        /// Binds the fields found in InitView, so they must already be assigned. Each
        /// TextInputLayout takes its hint from a view-model title, and its EditText text stays in
        /// sync both ways with the matching value.
        /// </summary>
        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderCheckPaymentViewModel>, OrderCheckPaymentViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(amountInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.AmountTitle);
            bindingSet.Bind(amountInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Amount)
                .TwoWay();

            bindingSet.Bind(checkNumberInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.CheckNumberTitle);
            bindingSet.Bind(checkNumberInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.CheckNumber)
                .TwoWay();

            // Only the memo layout gets placeholder text, taken from OptionalPlaceholder.
            bindingSet.Bind(referenceMemoInputLayout)
                .For(v => v.PlaceholderText)
                .To(vm => vm.OptionalPlaceholder);
            bindingSet.Bind(referenceMemoInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.ReferenceMemoTitle);
            bindingSet.Bind(referenceMemoInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.ReferenceMemo)
                .TwoWay();

            bindingSet.Bind(payButton)
                .For(v => v.Text)
                .To(vm => vm.PayButtonTitle);
            bindingSet.Bind(payButton)
                .For(v => v.BindClick())
                .To(vm => vm.PayCommand);

            bindingSet.Bind(processCheckButton)
                .For(v => v.Text)
                .To(vm => vm.ScanCheckTitle);
            // A click runs ScanCheckCommand; the activity launch in OnNavigateRequested happens
            // only when a ProcessCheck navigation is then requested.
            bindingSet.Bind(processCheckButton)
                .For(v => v.BindClick())
                .To(vm => vm.ScanCheckCommand);

            bindingSet.Bind(recordCheckDetailsTextView)
                .For(v => v.Text)
                .To(vm => vm.ManualInputTitle);
        }

        protected override void InitView()
        {
            base.InitView();

            // Assigns the fields that DoBind and AmountEditText read.
            InitInputLayouts();
            InitButtons();
        }

        private void InitInputLayouts()
        {
            amountInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderCheckPaymentFragment_textInputLayout_amount);
            // The amount field gets currency formatting in Constants.PaymentCulture, set once here
            // while the view is being set up.
            amountInputLayout.EditText.FormatAsCurrency(Constants.PaymentCulture, 10, 2);

            checkNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderCheckPaymentFragment_textInputLayout_checkNumber);

            referenceMemoInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderCheckPaymentFragment_textInputLayout_referenceMemo);

            recordCheckDetailsTextView = View.FindViewById<TextView>(Resource.Id.orderCheckPaymentFragment_textView_recordCheckDetails);
        }

        private void InitButtons()
        {
            payButton = View.FindViewById<Button>(Resource.Id.orderCheckPaymentFragment_button_pay);

            processCheckButton = View.FindViewById<Button>(Resource.Id.orderCheckPaymentFragment_button_processCheck);
        }
    }
}
