/*
 * Binds one appointment row on the dashboard: the time interval, a title, an optional appointment
 * title and optional notes. Bindings, not imperative code, decide whether the two optional views
 * are visible, so a recycled holder updates with each new view model.
 */
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.ViewModels.Dashboard;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class AppointmentItemViewHolder : BaseItemViewHolder<AppointmentItemViewModel>
    {
        #region Fields

        private TextView startEndDateTextView;
        private TextView titleTextView;
        private TextView appointmentTitleTextView;
        private TextView notesTextView;

        #endregion

        #region Constructors

        /// <summary>
        /// Views are looked up once per holder and reused across rebinds.
        /// </summary>
        public AppointmentItemViewHolder(View itemView) : base(itemView)
        {
            startEndDateTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.startEndDateTextView);
            titleTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.titleTextView);
            appointmentTitleTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.appointmentTitleTextView);
            notesTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.notesTextView);
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<AppointmentItemViewModel>, AppointmentItemViewModel> bindingSet)
        {
            bindingSet.Bind(startEndDateTextView)
                      .For(v => v.Text)
                      .To(vm => vm.IntervalTime);

            bindingSet.Bind(titleTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Title);

            bindingSet.Bind(appointmentTitleTextView)
                      .For(v => v.Text)
                      .To(vm => vm.AppointmentTitle);

            // The appointment title view carries two bindings: its text from AppointmentTitle and
            // its visibility from ShouldDisplayTitle.
            bindingSet.Bind(appointmentTitleTextView)
                      .For(v => v.BindVisible())
                      .To(vm => vm.ShouldDisplayTitle);

            bindingSet.Bind(notesTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Note);

            // Note feeds both the text and, through StringVisibilityGoneConverter, the hidden
            // state of the notes view. The one property therefore sets both what the view says and
            // whether it is hidden.
            bindingSet.Bind(notesTextView)
                      .For(v => v.BindHidden())
                      .To(vm => vm.Note)
                      .WithConversion<StringVisibilityGoneConverter>();
        }

        #endregion
    }
}
