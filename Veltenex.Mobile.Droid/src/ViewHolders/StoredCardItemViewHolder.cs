/*
 * Shows one stored payment card: the cardholder name, the number, and an icon picked by a
 * converter from the card type. The holder binds the view model's IsSelected to its own IsSelected
 * property. That setter stores the value and recolors the card stroke, so every selection change
 * repaints the border.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Card;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;
using Veltenex.Mobile.Droid.Converters;
using Veltenex.Mobile.Droid.Extensions;
using Color = Android.Graphics.Color;
using static Google.Android.Material.Card.MaterialCardView;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class StoredCardItemViewHolder : BaseItemViewHolder<StoredCardItemViewModel>
    {
        private MaterialCardView rootCardView;
        private ImageView creditCardTypeImageView;
        private TextView cardholderNameTextView;
        private TextView numberTextView;
        private bool _isSelected;
        /// <summary>
        /// Field initializers run before the constructor body, so both colors are resolved once per
        /// holder and reused on every selection change.
        /// </summary>
        private readonly Color tidalOceanBlueColor = Resource.Color.tidalOceanBlue.GetColor();
        private readonly Color standardWhiteColor = Resource.Color.standardWhite.GetColor();

        public StoredCardItemViewHolder(View itemView) : base(itemView)
        {
            rootCardView = itemView.FindViewById<MaterialCardView>(Resource.Id.rootCardView);
            creditCardTypeImageView = itemView.FindViewById<ImageView>(Resource.Id.creditCardTypeImageView);
            cardholderNameTextView = itemView.FindViewById<TextView>(Resource.Id.cardholderNameTextView);
            numberTextView = itemView.FindViewById<TextView>(Resource.Id.numberTextView);
        }

        /// <summary>
        /// The setter paints the stroke tidalOceanBlue when the value is true and standardWhite
        /// when it is false.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;

            set
            {
                _isSelected = value;
                rootCardView.StrokeColor = _isSelected ? tidalOceanBlueColor : standardWhiteColor;
            }
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<StoredCardItemViewModel>, StoredCardItemViewModel> bindingSet)
        {
            // The binding target is the holder itself, so IsSelected changes go through the
            // property setter above.
            bindingSet.Bind(this)
                      .For(v => v.IsSelected).To(vm => vm.IsSelected);

            bindingSet.Bind(cardholderNameTextView)
                      .For(v => v.Text).To(vm => vm.CardholderName);

            bindingSet.Bind(numberTextView)
                      .For(v => v.Text).To(vm => vm.Number);

            // CreditCardTypeToDrawableIdConverter maps Type to a drawable resource id, and
            // BindDrawableId sets that id on the image view.
            bindingSet.Bind(creditCardTypeImageView)
                     .For(v => v.BindDrawableId()).To(vm => vm.Type).WithConversion<CreditCardTypeToDrawableIdConverter>();
        }
    }
}
