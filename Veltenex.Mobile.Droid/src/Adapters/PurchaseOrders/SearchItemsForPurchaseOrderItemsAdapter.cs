/*
 * Mixes two row kinds in one list. SearchItemsSectionFeedItemViewModel entries become section
 * headers that use the home section layout, and every other entry becomes an item row.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders;

namespace Veltenex.Mobile.Droid.Adapters.PurchaseOrders;

/// <summary>
/// Item search results for a purchase order, grouped under section titles.
/// </summary>
public class SearchItemsForPurchaseOrderItemsAdapter(IList<SearchItemsFeedItemViewModel> items) : VeltenexBaseListAdapter<SearchItemsFeedItemViewModel>(items)
{
    private const int ItemViewType = 0;
    private const int SectionViewType = 1;

    /// <summary>
    /// Chooses the type from the entry's runtime class; RecyclerView then passes that value back to
    /// OnCreateViewHolder as viewType.
    /// </summary>
    public override int GetItemViewType(int position) =>
        Items.ElementAt(position) is SearchItemsSectionFeedItemViewModel ? SectionViewType : ItemViewType;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var inflater = LayoutInflater.From(parent.Context);

        // Any viewType other than SectionViewType gets an item row.
        return viewType == SectionViewType
            ? new SearchItemsSectionItemViewHolder(inflater.Inflate(Resource.Layout.item_home_section, parent, false))
            : new SearchItemsForPurchaseOrderItemViewHolder(inflater.Inflate(Resource.Layout.item_search_items_for_purchase_order, parent, false));
    }
}
