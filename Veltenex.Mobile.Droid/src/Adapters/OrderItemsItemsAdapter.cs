/*
 * Shows OrderItemsItemViewModel items as rows, inflating item_order_item into an
 * OrderItemsItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Items;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderItemsItemsAdapter : VeltenexBaseListAdapter<OrderItemsItemViewModel>
    {
        private const int OrderItemsViewType = 0;

        /// <summary>
        /// Items may be omitted, in which case null is passed to the base constructor.
        /// </summary>
        public OrderItemsItemsAdapter(IList<OrderItemsItemViewModel> items = null) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == OrderItemsViewType)
            {
                // With attachToRoot false, parent lends the layout parameters and RecyclerView
                // attaches the row.
                return new OrderItemsItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_item, parent, false));
            }

            // Any view type other than 0 throws an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
