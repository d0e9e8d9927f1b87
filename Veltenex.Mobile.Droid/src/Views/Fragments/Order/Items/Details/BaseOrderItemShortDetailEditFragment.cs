/*
 * Abstract base fragment for an order item's detail edit screen that binds the toolbar title, item
 * number, description, price and extended price fields to a BaseOrderItemDetailEditViewModel.
 * InitView runs the base setup, then InitToolbarContent, then finds the price layout and wraps its
 * edit text in a decimal format controller. DoBind then wires these views to the view model, so
 * the fields and PriceController must already be set when it runs.
 */
using Android.Widget;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Constants;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Field", "VELTENEX_ANDROID001:Fields should be decorated with BindWith attribute", Justification = "<Pending>")]
    public abstract class BaseOrderItemShortDetailEditFragment<T> : SMBaseClosableFragment<T> where T : BaseOrderItemDetailEditViewModel
    {
        protected TextView toolbarTitleTextView;
        protected TextInputLayout itemNumberInputLayout;
        protected TextInputLayout descriptionInputLayout;
        protected TextInputEditText descriptionEditText;
        protected TextInputLayout priceInputLayout;
        protected TextInputLayout extendedPriceInputLayout;

        /// <summary>
        /// Created in InitView from the price layout's edit text; the price value is bound through
        /// this controller rather than the raw text.
        /// </summary>
        protected SmEditTextDecimalFormatController PriceController;
        private string previousPrice = "";

        protected override void InitView()
        {
            base.InitView();

            InitToolbarContent();

            priceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.veltenex_item_detail_price_edittext);
            // If the price layout is not found, the null-conditional chain leaves PriceController
            // null.
            PriceController = priceInputLayout?.EditText.FormatAsDecimal(6, 2, true);
        }

        #region Util Methods
        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<T>, T> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(v => v.Title);

            bindingSet.Bind(itemNumberInputLayout).For(v => v.Hint).To(v => v.ItemNumberString);
            // Two-way, so typing in the field writes ItemNumberValue back to the view model.
            bindingSet.Bind(itemNumberInputLayout).For(v => v.EditText.Text).To(v => v.ItemNumberValue).TwoWay();

            bindingSet.Bind(descriptionInputLayout).For(v => v.Hint).To(v => v.DescriptionString);
            bindingSet.Bind(descriptionInputLayout).For(v => v.EditText.Text).To(v => v.DescriptionValue).TwoWay();
            // Tapping the description field runs ShowFullDescriptionCommand.
            bindingSet.Bind(descriptionEditText).For(v => v.BindClick()).To(v => v.ShowFullDescriptionCommand);

            bindingSet.Bind(priceInputLayout).For(v => v.Hint).To(v => v.PriceString);
            // Price and extended price share ShouldDisplayPrices, so both show or hide together.
            bindingSet.Bind(priceInputLayout).For(v => v.BindVisible()).To(v => v.ShouldDisplayPrices);
            // Binds the controller's Number instead of EditText.Text, so the view model exchanges
            // a formatted decimal value rather than raw text.
            bindingSet.Bind(PriceController).For(c => c.Number).To(v => v.PriceValue).TwoWay();

            bindingSet.Bind(extendedPriceInputLayout).For(v => v.Hint).To(v => v.ExtendedPriceString);
            bindingSet.Bind(extendedPriceInputLayout).For(v => v.BindVisible()).To(v => v.ShouldDisplayPrices);
            // One-way only: the extended price is shown from the view model, and edits are not
            // written back.
            bindingSet.Bind(extendedPriceInputLayout).For(v => v.EditText.Text).To(v => v.ExtendedPriceValue);
            bindingSet.Bind(extendedPriceInputLayout).For(v => v.Error).To(v => v.ExtendedPriceErrorMessage);
            // The error text and its enabled flag are bound separately to
            // ExtendedPriceErrorMessage and HasExtendedPriceError.
            bindingSet.Bind(extendedPriceInputLayout).For(v => v.ErrorEnabled).To(v => v.HasExtendedPriceError);
        }
        #endregion

        #region Init View Methods
        /// <summary>
        /// Virtual so subclasses can change the toolbar lookup; InitView calls it before the price
        /// layout lookup.
        /// </summary>
        protected virtual void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title);
        }
        #endregion
    }
}
