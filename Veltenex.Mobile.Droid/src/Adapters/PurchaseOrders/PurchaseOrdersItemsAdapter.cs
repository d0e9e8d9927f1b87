/*
 * Uses a single view type: every row inflates item_purchase_order into a
 * PurchaseOrderItemViewHolder, and the base adapter handles binding and command wiring.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders;

namespace Veltenex.Mobile.Droid.Adapters.PurchaseOrders;

/// <summary>
/// List of purchase orders, one card each.
/// </summary>
public class PurchaseOrdersItemsAdapter(IList<PurchaseOrderItemViewModel> items) : VeltenexBaseListAdapter<PurchaseOrderItemViewModel>(items)
{
    /// <summary>
    /// Inflating with the parent but with attachToRoot set to false gives the row the parent's
    /// layout params and leaves attaching it to RecyclerView.
    /// </summary>
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
        new PurchaseOrderItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_purchase_order, parent, false));
}
