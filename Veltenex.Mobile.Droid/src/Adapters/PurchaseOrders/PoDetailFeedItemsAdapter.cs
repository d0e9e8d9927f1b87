/*
 * Uses a single view type: every row inflates item_po_detail_feed into a
 * PoDetailFeedItemViewHolder, while binding, clicks and change tracking come from
 * VeltenexBaseListAdapter.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders;

namespace Veltenex.Mobile.Droid.Adapters.PurchaseOrders;

/// <summary>
/// Lines of a purchase order being created or edited.
/// </summary>
public class PoDetailFeedItemsAdapter(IList<PoDetailFeedItemViewModel> items) : VeltenexBaseListAdapter<PoDetailFeedItemViewModel>(items)
{
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
        new PoDetailFeedItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_po_detail_feed, parent, false));
}
