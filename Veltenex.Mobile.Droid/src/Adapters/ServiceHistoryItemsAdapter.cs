/*
 * Chooses a row kind per entry: a ServiceHistoryLoadMoreItemViewModel gets the load-more layout
 * and holder, and every other entry gets a record row. The load-more row appears only where the
 * Items sequence holds such an entry.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using Veltenex.Mobile.Droid.ViewHolders.ServiceHistory;

namespace Veltenex.Mobile.Droid.Adapters;

/// <summary>
/// Service-history records, ended by a "load more" row while more pages exist.
/// </summary>
public class ServiceHistoryItemsAdapter(IList<ServiceHistoryItemViewModel> items) : VeltenexBaseListAdapter<ServiceHistoryItemViewModel>(items)
{
    private const int RecordItemViewType = 0;
    private const int LoadMoreItemViewType = 1;

    /// <summary>
    /// The two constants only need to differ, because RecyclerView hands the returned value back to
    /// OnCreateViewHolder.
    /// </summary>
    public override int GetItemViewType(int position) =>
        Items.ElementAt(position) is ServiceHistoryLoadMoreItemViewModel ? LoadMoreItemViewType : RecordItemViewType;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var inflater = LayoutInflater.From(parent.Context);

        return viewType == LoadMoreItemViewType
            ? new LoadMoreItemViewHolder(inflater.Inflate(Resource.Layout.item_service_history_load_more, parent, false))
            : new RecordItemViewHolder(inflater.Inflate(Resource.Layout.item_service_history_record, parent, false));
    }
}
