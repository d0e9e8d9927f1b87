/*
 * Shows SignatureItemViewModel items as rows, inflating item_order_signature into an
 * OrderSignatureItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderSignaturesItemsAdapter : VeltenexBaseListAdapter<SignatureItemViewModel>
    {
        /// <summary>
        /// This is the single row type. The view type that reaches OnCreateViewHolder comes from
        /// the base class, because this adapter does not override GetItemViewType.
        /// </summary>
        private const int ActionItemViewType = 0;

        public OrderSignaturesItemsAdapter(IList<SignatureItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == ActionItemViewType)
            {
                // With attachToRoot false, RecyclerView attaches the row.
                return new OrderSignatureItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_signature, parent, false));
            }

            // Other view types throw an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
