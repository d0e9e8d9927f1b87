/*
 * Shows StoredCardItemViewModel items as stored-card rows, inflating item_stored_card into a
 * StoredCardItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class OrderStoredCardItemsAdapter : VeltenexBaseListAdapter<StoredCardItemViewModel>
    {
        /// <summary>
        /// This is the only view type handled, and GetItemViewType is inherited.
        /// </summary>
        private const int OrderStoredCardItemViewType = 0;

        public OrderStoredCardItemsAdapter(IList<StoredCardItemViewModel> items)
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == OrderStoredCardItemViewType)
            {
                // With attachToRoot false, parent supplies the layout parameters while
                // RecyclerView adds the view.
                return new StoredCardItemViewHolder(inflator?.Inflate(Resource.Layout.item_stored_card, parent, false));
            }

            // Any view type other than 0 throws an ArgumentException.
            throw new ArgumentException("Unknown view type");
        }
    }
}
