/*
 * Android screen for creating a purchase order; the shared purchase order base supplies all of its
 * behaviour, and this class only picks the layout.
 */
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder
{
    public class CreatePurchaseOrderFragment : BasePurchaseOrderFragment<CreatePurchaseOrderViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_create_purchase_order;
    }
}
