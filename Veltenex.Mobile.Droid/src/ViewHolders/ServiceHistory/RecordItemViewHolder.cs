/*
 * Fills one service history record card from a ServiceHistoryRecordItemViewModel, binding the
 * order number, status, work type, department and last service date straight to text views. Job
 * details and request each have a placeholder text view. IsJobDetailsEmpty and IsRequestEmpty
 * decide whether each placeholder shows, and the job description sets its own visibility from its
 * text through a converter. All bindings are declared in DoBind; the constructor only finds views.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;

namespace Veltenex.Mobile.Droid.ViewHolders.ServiceHistory
{
    public class RecordItemViewHolder : BaseItemViewHolder<ServiceHistoryRecordItemViewModel>
    {
        private readonly TextView orderIdTextView;
        private readonly TextView statusTextView;
        private readonly TextView workTypeTextView;
        private readonly TextView departmentTextView;
        private readonly TextView lastServiceDateTitleTextView;
        private readonly TextView lastServiceDateTextView;

        private readonly LinearLayout jobDetailsLayout;
        private readonly TextView noJobTextView;
        private readonly TextView jobIdTextView;
        private readonly TextView jobDescriptionTextView;

        private readonly TextView noRequestTextView;
        private readonly TextView requestTextView;

        public RecordItemViewHolder(View itemView) : base(itemView)
        {
            // The field is named orderIdTextView but holds the view with id orderNumberTextView,
            // and DoBind fills it from OrderNumber.
            orderIdTextView = itemView.FindViewById<TextView>(Resource.Id.orderNumberTextView);
            statusTextView = itemView.FindViewById<TextView>(Resource.Id.statusTextView);
            workTypeTextView = itemView.FindViewById<TextView>(Resource.Id.workTypeTextView);
            departmentTextView = itemView.FindViewById<TextView>(Resource.Id.departmentTextView);
            lastServiceDateTitleTextView = itemView.FindViewById<TextView>(Resource.Id.lastServiceDateTitleTextView);
            lastServiceDateTextView = itemView.FindViewById<TextView>(Resource.Id.lastServiceDateTextView);

            jobDetailsLayout = itemView.FindViewById<LinearLayout>(Resource.Id.jobDetailsLayout);
            noJobTextView = itemView.FindViewById<TextView>(Resource.Id.noJobTextView);
            jobIdTextView = itemView.FindViewById<TextView>(Resource.Id.jobIdTextView);
            jobDescriptionTextView = itemView.FindViewById<TextView>(Resource.Id.jobDescriptionTextView);

            requestTextView = itemView.FindViewById<TextView>(Resource.Id.requestTextView);
            noRequestTextView = itemView.FindViewById<TextView>(Resource.Id.noRequestTextView);
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ServiceHistoryRecordItemViewModel>, ServiceHistoryRecordItemViewModel> bindingSet)
        {
            bindingSet.Bind(orderIdTextView)
                      .For(v => v.Text)
                      .To(vm => vm.OrderNumber);

            bindingSet.Bind(statusTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Status);

            bindingSet.Bind(workTypeTextView)
                      .For(v => v.Text)
                      .To(vm => vm.WorkType);

            bindingSet.Bind(departmentTextView)
                      .For(v => v.Text)
                      .To(vm => vm.DepartmentType);

            bindingSet.Bind(lastServiceDateTitleTextView)
                      .For(v => v.Text)
                      .To(vm => vm.LastServiceDateTitle);

            bindingSet.Bind(lastServiceDateTextView)
                      .For(v => v.Text)
                      .To(vm => vm.ServicedDate);

            // The placeholder's text and its visibility are bound separately, so the title is set
            // even while the view is hidden.
            bindingSet.Bind(noJobTextView)
                      .For(v => v.Text)
                      .To(vm => vm.NoJobDetailsTitle);

            // The same IsJobDetailsEmpty flag drives this view through BindVisible and
            // jobDetailsLayout through BindHidden. When the flag is true, the placeholder appears
            // and the details layout goes away; when it is false, the reverse happens.
            bindingSet.Bind(noJobTextView)
                      .For(v => v.BindVisible())
                      .To(vm => vm.IsJobDetailsEmpty);

            bindingSet.Bind(jobDetailsLayout)
                      .For(v => v.BindHidden())
                      .To(vm => vm.IsJobDetailsEmpty);

            bindingSet.Bind(jobIdTextView)
                      .For(v => v.Text)
                      .To(vm => vm.JobId);

            bindingSet.Bind(jobDescriptionTextView)
                      .For(v => v.Text)
                      .To(vm => vm.JobDetails);

            // Both the text and the visibility come from JobDetails, with visibility derived by
            // StringVisibilityGoneConverter, so the description's visibility follows the string
            // itself rather than IsJobDetailsEmpty.
            bindingSet.Bind(jobDescriptionTextView)
                      .For(v => v.Visibility)
                      .To(vm => vm.JobDetails)
                      .WithConversion<StringVisibilityGoneConverter>();

            // Only the request text is bound here; whether the request placeholder appears depends
            // on IsRequestEmpty below, not on Request itself.
            bindingSet.Bind(requestTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Request);

            bindingSet.Bind(noRequestTextView)
                      .For(v => v.Text)
                      .To(vm => vm.NoRequestTitle);

            bindingSet.Bind(noRequestTextView)
                      .For(v => v.BindVisible())
                      .To(vm => vm.IsRequestEmpty);
        }
    }
}
