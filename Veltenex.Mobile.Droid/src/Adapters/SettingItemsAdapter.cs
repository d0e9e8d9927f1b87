/*
 * Uses a single row kind: every entry is inflated from item_setting into a SettingItemViewHolder,
 * and the base adapter binds it and runs its commands.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Settings;
using Veltenex.Mobile.Droid.ViewHolders;

namespace Veltenex.Mobile.Droid.Adapters;

/// <summary>
/// Rows of the settings screen.
/// </summary>
public class SettingItemsAdapter(IList<SettingItemViewModel> items) : VeltenexBaseListAdapter<SettingItemViewModel>(items)
{
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
        new SettingItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_setting, parent, false));
}
