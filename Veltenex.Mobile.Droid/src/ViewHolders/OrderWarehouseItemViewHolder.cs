/*
 * Fills a list row for one warehouse choice from its item view model. The constructor looks up the
 * child views once, and DoBind then ties them to the view model through the binding set. The row
 * shows a title and description and has two buttons that share one caption and one select command.
 * IsSelected decides which of the two buttons is on screen. The more button runs a separate
 * kebab-menu command.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using static AndroidX.CardView.Widget.CardView;
using static Android.Views.View;
using Android.Graphics;
using Color = Android.Graphics.Color;
using Veltenex.Mobile.Droid.Extensions;
using Google.Android.Material.Button;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class OrderWarehouseItemViewHolder : BaseItemViewHolder<OrderWarehouseItemViewModel>
    {
        private TextView titleTextView;
        private TextView descriptionTextView;
        private MaterialButton selectButton;
        private MaterialButton selectedButton;
        private ImageButton moreImageButton;
        private bool isSelected;

        /// <summary>
        /// FindViewById searches this item's layout only, so a layout missing one of these ids
        /// leaves that field null.
        /// </summary>
        public OrderWarehouseItemViewHolder(View itemView) : base(itemView)
        {
            titleTextView = itemView.FindViewById<TextView>(Resource.Id.titleTextView);
            descriptionTextView = itemView.FindViewById<TextView>(Resource.Id.descriptionTextView);
            selectButton = itemView.FindViewById<MaterialButton>(Resource.Id.selectButton);
            selectedButton = itemView.FindViewById<MaterialButton>(Resource.Id.selectedButton);
            moreImageButton = itemView.FindViewById<ImageButton>(Resource.Id.moreImageButton);
        }


        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderWarehouseItemViewModel>, OrderWarehouseItemViewModel> bindingSet)
        {
            bindingSet.Bind(titleTextView).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(descriptionTextView).For(v => v.Text).To(vm => vm.Description);

            // Both buttons show SelectButtonTitle and run SelectWarehouseCommand, so a tap on
            // either does the same thing. Only their visibility tells them apart.
            bindingSet.Bind(selectButton)
                       .For(v => v.Text).To(vm => vm.SelectButtonTitle);

            bindingSet.Bind(selectButton)
                      .For(v => v.BindClick())
                      .To(vm => vm.SelectWarehouseCommand);

            bindingSet.Bind(selectedButton)
                      .For(v => v.Text).To(vm => vm.SelectButtonTitle);

            bindingSet.Bind(selectedButton)
                      .For(v => v.BindClick())
                      .To(vm => vm.SelectWarehouseCommand);

            bindingSet.Bind(moreImageButton)
                     .For(v => v.BindClick())
                     .To(vm => vm.ShowKebabMenuCommand);

            // Binding Visible and Hidden to the same flag keeps the pair exclusive. When
            // IsSelected is true, selectedButton shows and selectButton hides; when it is false,
            // the reverse holds.
            bindingSet.Bind(selectedButton).For(v => v.BindVisible()).To(vm => vm.IsSelected);
            bindingSet.Bind(selectButton).For(v => v.BindHidden()).To(vm => vm.IsSelected);
        }
    }
}
