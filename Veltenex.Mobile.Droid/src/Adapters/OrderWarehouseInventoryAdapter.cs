/*
 * Shows OrderWarehouseItemViewModel items as warehouse inventory rows, inflating
 * item_order_warehouse into an OrderWarehouseItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderWarehouseInventoryAdapter : VeltenexBaseListAdapter<OrderWarehouseItemViewModel>
    {
        private const int OrderWarehouseInventoryItemView = 0;

        /// <summary>
        /// Items may be omitted, in which case null is passed to the base constructor.
        /// </summary>
        public OrderWarehouseInventoryAdapter(IList<OrderWarehouseItemViewModel> items = null) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == OrderWarehouseInventoryItemView)
            {
                // With attachToRoot false, RecyclerView attaches the row.
                return new OrderWarehouseItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_warehouse, parent, false));
            }

            // Other view types throw an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
