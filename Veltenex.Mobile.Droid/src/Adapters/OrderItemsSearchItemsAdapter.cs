/*
 * Shows SearchResultItemViewModel search results as rows, inflating item_order_item_search into an
 * OrderItemsSearchItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderItemsSearchItemsAdapter : VeltenexBaseListAdapter<SearchResultItemViewModel>
    {
        private const int OrderItemsSearchViewType = 0;

        /// <summary>
        /// Items may be omitted, in which case null is passed to the base constructor.
        /// </summary>
        public OrderItemsSearchItemsAdapter(IList<SearchResultItemViewModel> items = null) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == OrderItemsSearchViewType)
            {
                // With attachToRoot false, parent gives the layout parameters and RecyclerView
                // attaches the row.
                return new OrderItemsSearchItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_item_search, parent, false));
            }

            // Other view types throw an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
