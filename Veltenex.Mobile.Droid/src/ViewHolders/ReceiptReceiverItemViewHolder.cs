/*
 * Binds one receipt recipient row to its view model. The row holds a checkbox, the email text and
 * a tappable card. Selection can change in two ways: the checkbox writes IsChecked straight back,
 * while a tap on the card goes through ToggleSelectionCommand.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Receipt;
using static Android.Views.View;
using static Mobile.Core.Mvvm.Droid.Bindings.Extensions.TargetBindingExtensions;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class ReceiptReceiverItemViewHolder : BaseItemViewHolder<ReceiptReceiverItemViewModel>
    {
        private CheckBox checkBox;
        private TextView emailTextView;
        private CardView emailCardView;

        public ReceiptReceiverItemViewHolder(View itemView) : base(itemView)
        {
            checkBox = itemView.FindViewById<CheckBox>(Resource.Id.chkBox);
            emailTextView = itemView.FindViewById<TextView>(Resource.Id.emailTextView);
            emailCardView = itemView.FindViewById<CardView>(Resource.Id.emailCardView);
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ReceiptReceiverItemViewModel>, ReceiptReceiverItemViewModel> bindingSet)
        {
            // TwoWay means that ticking the box writes IsChecked. A change to IsChecked made in
            // the view model also moves the box.
            bindingSet.Bind(checkBox)
                      .For(v => v.Checked).To(vm => vm.IsChecked).TwoWay();

            bindingSet.Bind(emailTextView)
                      .For(v => v.Text).To(vm => vm.Email);

            // The whole card is the tap target here, not just the small checkbox.
            bindingSet.Bind(emailCardView)
                      .For(v => v.BindClick())
                      .To(vm => vm.ToggleSelectionCommand);
        }
    }
}
