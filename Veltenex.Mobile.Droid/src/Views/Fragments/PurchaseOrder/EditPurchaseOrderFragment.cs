/*
 * Purchase order edit screen that reuses the create layout and the shared base behaviour, then
 * disables the vendor fields so an existing order's vendor is shown but cannot be changed.
 */
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder
{
    public class EditPurchaseOrderFragment : BasePurchaseOrderFragment<EditPurchaseOrderViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_create_purchase_order;

        protected override void InitView()
        {
            base.InitView();

            // These settings come after base.InitView, so they are applied on top of the shared
            // setup.
            vendorInputLayout.Enabled = false;
            vendorDropdownTextView.Enabled = false;
            vendorDropdownTextView.SetTextAppearance(Resource.Style.DetailText);
        }
    }
}
