/*
 * Shows OrderTransactionItemViewModel items as payment transaction rows, inflating
 * item_order_transaction into an OrderTransactionItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderTransactionItemsAdapter : VeltenexBaseListAdapter<OrderTransactionItemViewModel>
    {
        /// <summary>
        /// This is the only view type handled, and GetItemViewType is inherited.
        /// </summary>
        private const int ActionItemViewType = 0;

        public OrderTransactionItemsAdapter(IList<OrderTransactionItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == ActionItemViewType)
            {
                // With attachToRoot false, parent lends the layout parameters and RecyclerView
                // attaches the row.
                return new OrderTransactionItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_transaction, parent, false));
            }

            // Other view types throw an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
