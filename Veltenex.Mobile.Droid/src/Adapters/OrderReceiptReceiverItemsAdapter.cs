/*
 * Shows ReceiptReceiverItemViewModel items as receipt receiver rows, inflating
 * item_receipt_receiver into a ReceiptReceiverItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Receipt;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderReceiptReceiverItemsAdapter : VeltenexBaseListAdapter<ReceiptReceiverItemViewModel>
    {
        private const int ActionItemViewType = 0;

        /// <summary>
        /// Accepts any sequence of receivers, not only a list, and passes it straight to the base
        /// constructor.
        /// </summary>
        public OrderReceiptReceiverItemsAdapter(IEnumerable<ReceiptReceiverItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == ActionItemViewType)
            {
                // With attachToRoot false, RecyclerView attaches the row.
                return new ReceiptReceiverItemViewHolder(inflator?.Inflate(Resource.Layout.item_receipt_receiver, parent, false));
            }

            // Other view types throw an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
