/*
 * Shows OrderSystemItemViewModel items as rows, inflating item_order_system into an
 * OrderSystemItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderSystemsItemsAdapter : VeltenexBaseListAdapter<OrderSystemItemViewModel>
    {
        /// <summary>
        /// This is the only view type handled, and this adapter inherits GetItemViewType.
        /// </summary>
        private const int OrderSystemItemViewType = 0;

        public OrderSystemsItemsAdapter(IList<OrderSystemItemViewModel> items) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == OrderSystemItemViewType)
            {
                // With attachToRoot false, RecyclerView attaches the row.
                return new OrderSystemItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_system, parent, false));
            }

            // Other view types throw an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
