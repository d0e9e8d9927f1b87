/*
 * Shows ChipItemViewModel items as chips in two styles: GetItemViewType picks type 1 for items
 * whose IsMainItem is true and type 0 otherwise, and OnCreateViewHolder inflates the primary or
 * plain chip layout to match.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderDetailsChipItemsAdapter : VeltenexBaseListAdapter<ChipItemViewModel>
    {
        private const int ChipItemViewType = 0;
        private const int ChipPrimaryItemViewType = 1;

        public OrderDetailsChipItemsAdapter(IList<ChipItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            // Both styles bind through ChipItemViewHolder, and only the inflated layout differs.
            return viewType switch
            {
                ChipItemViewType => new ChipItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_details_chip, parent, false)),
                ChipPrimaryItemViewType => new ChipItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_details_chip_primary, parent, false)),
                _ => throw new ArgumentException("Unknown view type"),
            };
        }

        public override int GetItemViewType(int position)
        {
            var currentItem = Items.ElementAt(position);

            // Example: an item with IsMainItem true gets type 1 and the
            // item_order_details_chip_primary layout. Each item must be non-null because its
            // property is read.
            return currentItem.IsMainItem ? ChipPrimaryItemViewType : ChipItemViewType;
        }
    }
}
