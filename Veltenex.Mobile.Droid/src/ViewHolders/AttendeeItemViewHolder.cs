/*
 * Binds one attendee row in an appointment: one text view shows Initials and the other FullName,
 * both as one-way text bindings to views looked up once in the constructor.
 */
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.ViewModels.Appointment;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class AttendeeItemViewHolder : BaseItemViewHolder<AttendeeItemViewModel>
    {
        #region Fields

        private TextView initialsTextView;
        private TextView fullNameTextView;

        #endregion

        #region Constructors

        public AttendeeItemViewHolder(View itemView) : base(itemView)
        {
            initialsTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.initialsTextView);
            fullNameTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.fullNameTextView);
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<AttendeeItemViewModel>, AttendeeItemViewModel> bindingSet)
        {
            // No conversion is applied; each text view shows its property exactly as the view
            // model gives it.
            bindingSet.Bind(initialsTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Initials);

            bindingSet.Bind(fullNameTextView)
                      .For(v => v.Text)
                      .To(vm => vm.FullName);
        }

        #endregion
    }
}
