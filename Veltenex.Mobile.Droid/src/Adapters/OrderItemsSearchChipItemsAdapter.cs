/*
 * Shows ChipItemViewModel items as search chips, inflating item_order_details_search_chip into an
 * OrderItemsSearchChipItemViewHolder for view type 0.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderItemsSearchChipItemsAdapter : VeltenexBaseListAdapter<ChipItemViewModel>
    {
        private const int ChipItemViewType = 0;
        private Context context;

        /// <summary>
        /// The items are required here, along with a Context that is kept in a field.
        /// </summary>
        public OrderItemsSearchChipItemsAdapter(IList<ChipItemViewModel> items, Context context)
            : base(items)
        {
            this.context = context;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == ChipItemViewType)
            {
                // With attachToRoot false, parent supplies the layout parameters and RecyclerView
                // attaches the row.
                return new OrderItemsSearchChipItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_details_search_chip, parent, false));
            }

            // Any view type other than 0 throws an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
