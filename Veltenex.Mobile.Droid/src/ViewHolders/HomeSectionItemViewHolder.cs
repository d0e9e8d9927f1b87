/*
 * Binds one section header row on the dashboard home list to a single text view.
 */
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Collections;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.ViewModels.Dashboard;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class HomeSectionItemViewHolder : BaseItemViewHolder<HomeSectionItemViewModel>
    {
        #region Fields

        private TextView sectionNameTextView;

        #endregion

        #region Constructors

        public HomeSectionItemViewHolder(View itemView) : base(itemView)
        {
            sectionNameTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.sectionNameTextView);
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<HomeSectionItemViewModel>, HomeSectionItemViewModel> bindingSet)
        {
            // The text comes from SectionStringPresentation with no converter, so any wording or
            // formatting is set by the view model.
            bindingSet.Bind(sectionNameTextView)
                      .For(v => v.Text)
                      .To(vm => vm.SectionStringPresentation);
        }

        #endregion
    }
}
