/*
 * Shows OrderFormDocumentPickerItemViewModel items as rows, inflating item_order_document into an
 * OrderDocumentItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    /// <summary>
    /// Uses the same layout and view holder as OrderDocumentsItemsAdapter, though its items are a
    /// different view-model type.
    /// </summary>
    public class FormsDocumentsItemsAdapter : VeltenexBaseListAdapter<OrderFormDocumentPickerItemViewModel>
    {
        private const int ActionItemViewType = 0;

        public FormsDocumentsItemsAdapter(IList<OrderFormDocumentPickerItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == ActionItemViewType)
            {
                // With attachToRoot false, attaching the row is left to RecyclerView.
                return new OrderDocumentItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_document, parent, false));
            }

            // Any other view type throws an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
