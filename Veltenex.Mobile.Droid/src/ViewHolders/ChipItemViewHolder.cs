/*
 * Binds a chip, with its title set through a binding and its icon chosen in DoBind from
 * ActionType. DeletionAble shows a cancel icon, MoreActionsAble shows a plus icon, and any other
 * type hides the icon.
 */
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Collections;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.ViewModels.Common;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class ChipItemViewHolder : BaseItemViewHolder<ChipItemViewModel>
    {
        #region Fields

        private TextView titleTextView;
        private ImageView chipIconImageView;

        #endregion

        #region Constructors

        public ChipItemViewHolder(View itemView) : base(itemView)
        {
            titleTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.titleTextView);
            chipIconImageView = itemView.FindViewById<ImageView>(Droid.Resource.Id.chipIconImageView);
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ChipItemViewModel>, ChipItemViewModel> bindingSet)
        {
            bindingSet.Bind(titleTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Title);

            var iconResId = 0;

            // ActionType is read once when the bindings are set up and is not bound, so a change
            // to it after binding does not swap or hide the icon.
            switch (ViewModel.ActionType)
            {
                case ChipActionType.DeletionAble:
                    iconResId = Droid.Resource.Drawable.icon_chip_cancel;
                    break;
                case ChipActionType.MoreActionsAble:
                    iconResId = Droid.Resource.Drawable.icon_chip_plus;
                    break;
                default:
                    // Any other action type hides the icon; the two known types make it
                    // visible again, so a recycled holder shows it when needed.
                    chipIconImageView.Visible(false);
                    return;
            }

            // Both known types reach here with iconResId set, so the initial 0 is never applied as
            // an image.
            chipIconImageView.SetImageResource(iconResId);
            chipIconImageView.Visible(true);
        }

        #endregion
    }
}
