/*
 * Shows OrderNoteItemViewModel items as rows, inflating item_order_note into an
 * OrderNoteItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Notes;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderNotesItemsAdapter : VeltenexBaseListAdapter<OrderNoteItemViewModel>
    {
        /// <summary>
        /// Named like the action adapters' constant, but here it is the single note row type.
        /// </summary>
        private const int ActionItemViewType = 0;

        public OrderNotesItemsAdapter(IList<OrderNoteItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == ActionItemViewType)
            {
                // With attachToRoot false, attaching the row is left to RecyclerView.
                return new OrderNoteItemViewHolder(inflator?.Inflate(Resource.Layout.item_order_note, parent, false));
            }

            // Any other view type throws an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
