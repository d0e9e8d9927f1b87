/*
 * Turns ComponentItemViewModel items into list rows by inflating item_items_component into an
 * AddItemsComponentsItemViewHolder for view type 0.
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
    public class AddItemsComponentsItemsAdapter : VeltenexBaseListAdapter<ComponentItemViewModel>
    {
        private const int AddItemsComponentViewType = 0;

        /// <summary>
        /// Items may be left out, in which case null reaches the base constructor.
        /// </summary>
        public AddItemsComponentsItemsAdapter(IList<ComponentItemViewModel> items = null) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == AddItemsComponentViewType)
            {
                // Inflating with attachToRoot false lets parent supply the layout parameters while
                // RecyclerView attaches the row itself.
                return new AddItemsComponentsItemViewHolder(inflator?.Inflate(Resource.Layout.item_items_component, parent, false));
            }

            // Any view type other than 0 fails here.
            throw new ArgumentException("Unknown view type");
        }
    }
}
