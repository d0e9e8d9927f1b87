/*
 * Shows employee search results as single-line rows and reports a tapped employee through the
 * handler passed to the constructor. The caller stores the current query with QueryTextSearched.
 * Every later bind passes that text to Bold with a case-insensitive ordinal comparison on the
 * row's name.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;

namespace Mobile.Core.Forms.Droid
{
    public class EmployeeSelectionAdapter : BaseCoreListAdapter<CommonFormEmployee>
    {
        public List<CommonFormEmployee> SelectedItems { get; set; }

        public Action<CommonFormEmployee> OnItemClickHandler { get; set; }

        private string TextSearched { get; set; } = string.Empty;

        public EmployeeSelectionAdapter(Context context, Action<CommonFormEmployee> onItemClick) : base(context)
        {
            OnItemClickHandler = onItemClick;
        }

        /// <summary>
        /// This only stores the text; rows already on screen keep their old styling until the
        /// caller triggers a rebind.
        /// </summary>
        public void QueryTextSearched(string textSearched)
        {
            TextSearched = textSearched;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as DeviceListFilterItemViewHolder;
            var item = Items[position];
            vh.DeviceNameTv.Text = item.Name;
            vh.DeviceNameTv.Bold(TextSearched, StringComparison.OrdinalIgnoreCase);
            // The handler captures the position from this bind, and OnItemClick uses it to look up
            // the employee in Items when the row is tapped.
            vh.ItemView.AddClickHandler(() => OnItemClick(position), 1000);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new DeviceListFilterItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SearchEmployeeViewItem, parent, false));
        }

        private void OnItemClick(int position)
        {
            OnItemClickHandler?.Invoke(Items[position]);
        }
    }

    /// <summary>
    /// Holds the single name view of a search result row, found by the EmployeeTv id.
    /// </summary>
    public class DeviceListFilterItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView DeviceNameTv { get; private set; }

        public DeviceListFilterItemViewHolder(View itemView) : base(itemView)
        {
            DeviceNameTv = itemView.FindViewById<TextView>(Resource.Id.EmployeeTv);
        }
    }
}
