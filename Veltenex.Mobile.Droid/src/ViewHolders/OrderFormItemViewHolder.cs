/*
 * Shows one order form row: a title, a modified date, a status label on a card and a chevron.
 * DoBind takes the status title and the status fill and outline colours from the view model's
 * StatusInfo. The colours go through the holder's FillHexColor and OutlineHexColor properties,
 * whose setters parse the hex string and paint the card. The chevron is visible only while
 * IsViewable is true.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Google.Android.Material.Card;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Forms;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class OrderFormItemViewHolder : BaseItemViewHolder<OrderFormItemViewModel>
    {
        private string fillHexColor;
        private string outlineHexColor;
        private TextView titleTextView;
        private MaterialCardView statusCardView;
        private TextView statusTextView;
        private TextView modifiedDateTextView;
        private ImageView chevronView;

        /// <summary>
        /// The views are found once here and reused each time the holder is bound.
        /// </summary>
        public OrderFormItemViewHolder(View itemView) : base(itemView)
        {
            titleTextView = itemView.FindViewById<TextView>(Resource.Id.titleTextView);
            statusCardView = itemView.FindViewById<MaterialCardView>(Resource.Id.statusCardView);
            statusTextView = itemView.FindViewById<TextView>(Resource.Id.statusTextView);
            modifiedDateTextView = itemView.FindViewById<TextView>(Resource.Id.modifiedDateTextView);
            chevronView = itemView.FindViewById<ImageView>(Resource.Id.downloadImageButton);
        }

        public string FillHexColor
        {
            get => fillHexColor;
            set
            {
                fillHexColor = value;
                // Color.ParseColor accepts strings such as #RRGGBB or #AARRGGBB, for example
                // #FF0000 for red, and throws on a null or unparsable string. The string is stored
                // before it is parsed.
                statusCardView.SetCardBackgroundColor(Android.Graphics.Color.ParseColor(fillHexColor));
            }
        }

        public string OutlineHexColor
        {
            get => outlineHexColor;
            set
            {
                outlineHexColor = value;
                // The outline uses a single-colour ColorStateList built from the parsed value, so
                // the stroke looks the same in every view state.
                statusCardView.SetStrokeColor(ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(outlineHexColor)));
            }
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderFormItemViewModel>, OrderFormItemViewModel> bindingSet)
        {
            bindingSet.Bind(titleTextView).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(statusTextView).For(v => v.Text).To(vm => vm.StatusInfo.Title);
            bindingSet.Bind(modifiedDateTextView).For(v => v.Text).To(vm => vm.ModifiedDate);
            bindingSet.Bind(this).For(v => v.OutlineHexColor).To(vm => vm.StatusInfo.OutlineHexColor);
            bindingSet.Bind(chevronView).For(v => v.BindVisible()).To(vm => vm.IsViewable);
            bindingSet.Bind(this).For(v => v.FillHexColor).To(vm => vm.StatusInfo.FillHexColor);
        }
    }
}
