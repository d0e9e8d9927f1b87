/*
 * Uses a single row kind: item_filter_option is inflated into a FilterOptionsItemViewHolder, and
 * VeltenexBaseListAdapter handles binding and tap commands.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions;
using Veltenex.Mobile.Droid.ViewHolders.ServiceHistory;

namespace Veltenex.Mobile.Droid.Adapters;

/// <summary>
/// Options of one service-history filter.
/// </summary>
public class ServiceHistoryFilterOptionsAdapter(IList<FilterOptionsItemViewModel> items) : VeltenexBaseListAdapter<FilterOptionsItemViewModel>(items)
{
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
        new FilterOptionsItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_filter_option, parent, false));
}
