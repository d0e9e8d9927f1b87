/*
 * Shows one filter option as a row with its name and a radio button, binding the name text and the
 * selected state from a FilterOptionsItemViewModel.
 */
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions;

namespace Veltenex.Mobile.Droid.ViewHolders.ServiceHistory
{
    public class FilterOptionsItemViewHolder : BaseItemViewHolder<FilterOptionsItemViewModel>
    {
        private readonly TextView filterNameTextView;
        private readonly RadioButton isFilterSelectedRadioButton;

        public FilterOptionsItemViewHolder(View itemView) : base(itemView)
        {
            // Both views are found once here, so DoBind only declares bindings and does no view
            // lookups.
            filterNameTextView = itemView.FindViewById<TextView>(Resource.Id.filterNameTextView);
            isFilterSelectedRadioButton = itemView.FindViewById<RadioButton>(Resource.Id.isFilterSelectedRadioButton);
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<FilterOptionsItemViewModel>, FilterOptionsItemViewModel> bindingSet)
        {
            bindingSet.Bind(filterNameTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Text);

            // One-way binding: the radio state follows later changes to IsSelected.
            bindingSet.Bind(isFilterSelectedRadioButton)
                      .For(v => v.Checked)
                      .To(vm => vm.IsSelected)
                      .OneWay();
        }
    }
}
