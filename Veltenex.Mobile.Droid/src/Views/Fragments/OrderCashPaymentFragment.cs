/*
 * Shows the cash payment form and binds its amount, document number, reference memo and pay button
 * to OrderCashPaymentViewModel. InitView calls the base first, then looks up the input layouts and
 * the pay button, attaching currency formatting to the amount field as soon as it is found.
 * AmountEditText hands the amount's inner EditText to the base class. The three text fields are
 * bound two-way so typed values reach the view model, and the pay button runs PayCommand.
 */
using Android.Widget;
using AndroidX.Core.View;
using Google.Android.Material.TextField;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Mvvm.Common.Bindings;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class OrderCashPaymentFragment : PaymentTypeBaseFragment<OrderCashPaymentViewModel>
    {
        string previousAmount = "";

        TextInputLayout amountInputLayout;
        TextInputLayout documentNumberInputLayout;
        TextInputLayout referenceMemoInputLayout;
        Button payButton;

        protected override int ResourceLayoutId => Droid.Resource.Layout.Order_Cash_Payment_Fragment;

        /// <summary>
        /// Exposes the amount layout's inner EditText to PaymentTypeBaseFragment; valid only after
        /// InitInputLayouts has assigned amountInputLayout.
        /// </summary>
        protected override EditText AmountEditText => amountInputLayout.EditText;

        protected override void DoBind(BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<OrderCashPaymentViewModel>, OrderCashPaymentViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            // Input Layout
            bindingSet.Bind(amountInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.AmountTitle);
            // Two-way, so currency-formatted text typed in the field flows into Amount and
            // view-model changes update the field.
            bindingSet.Bind(amountInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.Amount)
                .TwoWay();

            bindingSet.Bind(documentNumberInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.DocumentNumberTitle);
            bindingSet.Bind(documentNumberInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.DocumentNumber)
                .TwoWay();

            // The memo field shows OptionalPlaceholder as placeholder text in addition to its
            // hint.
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

            // Buttons
            bindingSet.Bind(payButton)
                .For(v => v.Text)
                .To(vm => vm.PayButtonTitle);
            // Tapping pay runs PayCommand; the button label comes from PayButtonTitle.
            bindingSet.Bind(payButton)
                .For(v => v.BindClick())
                .To(vm => vm.PayCommand);
        }

        protected override void InitView()
        {
            base.InitView();

            // Input layouts are looked up before the pay button, and both after base.InitView;
            // AmountEditText resolves only once InitInputLayouts has run.
            InitInputLayouts();
            InitContent();
        }

        void InitInputLayouts()
        {
            amountInputLayout = View.FindViewById<TextInputLayout>(Droid.Resource.Id.amountEditText);
            // Formatting is attached to the inner EditText right after lookup and uses
            // Constants.PaymentCulture for the amount's currency format.
            amountInputLayout.EditText.FormatAsCurrency(Constants.PaymentCulture, 10, 2);
            documentNumberInputLayout = View.FindViewById<TextInputLayout>(Droid.Resource.Id.documentNumberInputLayout);
            referenceMemoInputLayout = View.FindViewById<TextInputLayout>(Droid.Resource.Id.referenceMemoInputLayout);
        }

        void InitContent()
        {
            payButton = View.FindViewById<Button>(Droid.Resource.Id.payButton);
        }
    }
}
