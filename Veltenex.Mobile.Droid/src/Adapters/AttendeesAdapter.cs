/*
 * Shows AttendeeItemViewModel items as rows, each built by inflating item_attendee into an
 * AttendeeItemViewHolder.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using Veltenex.Mobile.Droid.ViewHolders;
using System;
using System.Collections.Generic;

namespace Veltenex.Mobile.Droid.Adapters
{
    public class AttendeesAdapter : VeltenexBaseListAdapter<AttendeeItemViewModel>
    {
        private const int AttendeeItemViewType = 0;

        public AttendeesAdapter(IList<AttendeeItemViewModel> items)
            : base(items)
        {
        }

        /// <summary>
        /// RecyclerView passes in the types returned by GetItemViewType below, so the throw is
        /// reached only if that method starts returning something other than 0.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflator = LayoutInflater.From(parent.Context);

            if (viewType == AttendeeItemViewType)
            {
                // With attachToRoot false, parent gives the layout parameters and RecyclerView
                // adds the view.
                return new AttendeeItemViewHolder(inflator?.Inflate(Resource.Layout.item_attendee, parent, false));
            }

            throw new ArgumentException("Unknown view type");
        }

        /// <summary>
        /// Every position gets type 0 whatever the item holds, so all attendees share one layout.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return AttendeeItemViewType;
        }
    }
}
