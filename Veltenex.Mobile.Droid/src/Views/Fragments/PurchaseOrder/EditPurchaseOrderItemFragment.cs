/*
 * Screen for editing one purchase order line. It extends the shared order-item edit fragment.
 * InitView looks up the quantity field and the inherited item number, description and price fields
 * in this layout, and InitToolbarContent finds the save and delete buttons in the toolbar. DoBind
 * then connects these views to the view model's quantity label, quantity value, and save and
 * delete commands. The quantity edit text is wrapped in a decimal format controller whose Number
 * is bound two-way, so typed values flow back into QtyValue.
 */
using Android.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Utilities;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder
{
    public class EditPurchaseOrderItemFragment : BaseOrderItemShortDetailEditFragment<EditPurchaseOrderItemViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_edit_purchase_order_item;

        private TextInputLayout orderQuantityInputLayout;

        private MaterialButton saveButton;
        private ImageButton deleteButton;

        protected SmEditTextDecimalFormatController QtyController;

        /// <summary>
        /// Base bindings run first; the quantity hint and the save button label come from view
        /// model strings rather than from the layout.
        /// </summary>
        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<EditPurchaseOrderItemViewModel>, EditPurchaseOrderItemViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(orderQuantityInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.QuantityString);

            // Two-way: edits in the field update QtyValue, and changes to QtyValue are written
            // back as the field's number.
            bindingSet.Bind(QtyController)
                .For(c => c.Number)
                .To(vm => vm.QtyValue)
                .TwoWay();


            bindingSet.Bind(saveButton)
                .For(v => v.BindClick())
                .To(vm => vm.SaveCommand);

            bindingSet.Bind(saveButton)
                .For(v => v.Text)
                .To(vm => vm.SaveString);

                        
            bindingSet.Bind(deleteButton)
                .For(v => v.BindClick())
                .To(vm => vm.DeleteItemCommand);
        }

        protected override void InitView()
        {
            base.InitView();

            InitViewContent();
        }

        protected override void InitToolbarContent()
        {
            base.InitToolbarContent();

            // The save and delete buttons sit in the toolbar, not in the page body; with no
            // toolbar, both fields are left null by the null-conditional.
            saveButton = Toolbar?.FindViewById<MaterialButton>(Resource.Id.orderLineSaveButton);
            deleteButton = Toolbar?.FindViewById<ImageButton>(Resource.Id.orderLineDeleteButton);
        }

        private void InitViewContent()
        {
            // These fields are declared in the base class and are filled here from this fragment's
            // own layout.
            itemNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.itemNumberInputLayout);
            
            descriptionInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.descriptionInputLayout);
            descriptionEditText = View.FindViewById<TextInputEditText>(Resource.Id.descriptionEditText);

            orderQuantityInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderQuantityInputLayout);
            // FormatAsDecimal turns the edit text into the controller that is bound to QtyValue;
            // the null-conditional leaves QtyController null if the layout has no qtyEditText.
            QtyController = View.FindViewById<TextInputEditText>(Resource.Id.qtyEditText)?
                .FormatAsDecimal(6, 5, true);

            extendedPriceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.extendedPriceInputLayout);
        }
    }
}
