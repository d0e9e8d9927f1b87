/*
 * Mixes three kinds of dashboard rows in one RecyclerView: GetItemViewType picks a number from
 * each item's runtime type, and OnCreateViewHolder turns that number into the matching layout and
 * view holder.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class HomeItemsAdapter : VeltenexBaseListAdapter<HomeItemViewModel>
    {
        /// <summary>
        /// These three values link the two switches below, so each must stay distinct or two kinds
        /// of row would share a layout.
        /// </summary>
        public const int PendingItemViewType = 0;
        public const int AppointmentItemViewType = 1;
        public const int SectionItemViewType = 2;

        public HomeItemsAdapter(IList<HomeItemViewModel> items = null) 
            : base(items)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            // Example: type 1 inflates item_home_appointment into an AppointmentItemViewHolder,
            // while an unlisted number throws a plain Exception.
            return viewType switch
            {
                PendingItemViewType => new PendingItemViewHolder(inflator?.Inflate(Resource.Layout.item_home_pending, parent, false)),
                AppointmentItemViewType => new AppointmentItemViewHolder(inflator?.Inflate(Resource.Layout.item_home_appointment, parent, false)),
                SectionItemViewType => new HomeSectionItemViewHolder(inflator?.Inflate(Resource.Layout.item_home_section, parent, false)),
                _ => throw new Exception("Unknown view type"),
            };
        }

        public override int GetItemViewType(int position)
        {
            // ElementAt throws for a position outside the item range.
            var currentItem = Items.ElementAt(position);

            // Cases are tested top to bottom, so a subclass of an earlier case would take that
            // case's type; a null item or any other subtype throws.
            return currentItem switch
            {
                PendingItemViewModel => PendingItemViewType,
                AppointmentItemViewModel => AppointmentItemViewType,
                HomeSectionItemViewModel => SectionItemViewType,
                _ => throw new Exception("Unknown view type"),
            };
        }
    }
}
