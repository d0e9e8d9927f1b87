/*
 * Turns ComponentItemViewModel items from the Order.Abstract namespace into rows, inflating
 * item_items_component into an OrderCreateQuoteComponentItemViewHolder for view type 0.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    /// <summary>
    /// Shares its layout with AddItemsComponentsItemsAdapter, but its item type resolves through a
    /// different namespace and it binds through a different view holder.
    /// </summary>
    public class CreateQuoteComponentsItemsAdapter : VeltenexBaseListAdapter<ComponentItemViewModel>
    {
        private const int AddItemsComponentViewType = 0;

        public CreateQuoteComponentsItemsAdapter(IList<ComponentItemViewModel> items = null) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == AddItemsComponentViewType)
            {
                return new OrderCreateQuoteComponentItemViewHolder(inflator?.Inflate(Resource.Layout.item_items_component, parent, false));
            }

            // View types other than 0 throw.
            throw new ArgumentException("Unknown view type");
        }
    }
}
