/*
 * Shows LinkedQuoteItemViewModel items as rows, using one view type that inflates
 * item_home_pending into a LinkedQuoteItemViewHolder.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class LinkedQuotesItemsAdapter : VeltenexBaseListAdapter<LinkedQuoteItemViewModel>
    {
        /// <summary>
        /// Has the same name and value as HomeItemsAdapter.PendingItemViewType, and the adapter
        /// reuses that adapter's pending row layout.
        /// </summary>
        public const int PendingItemViewType = 0;

        public LinkedQuotesItemsAdapter(IList<LinkedQuoteItemViewModel> items = null) : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            return viewType switch
            {
                PendingItemViewType => new LinkedQuoteItemViewHolder(inflator?.Inflate(Resource.Layout.item_home_pending, parent, false)),
                _ => throw new Exception("Unknown view type"),
            };
        }

        public override int GetItemViewType(int position)
        {
            // ElementAt fails for a position outside the item range.
            var currentItem = Items.ElementAt(position);

            // Because of the list's element type, every non-null item matches the first case, and
            // a null item falls through to the throw.
            return currentItem switch
            {
                LinkedQuoteItemViewModel => PendingItemViewType,
                _ => throw new Exception("Unknown view type"),
            };
        }
    }
}
