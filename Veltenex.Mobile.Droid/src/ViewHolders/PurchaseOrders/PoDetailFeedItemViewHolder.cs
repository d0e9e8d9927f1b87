/*
 * Shows one purchase order line in a feed list and binds it to a PoDetailFeedItemViewModel. The
 * item number, description and amount go to text views, and the quantity is edited in a text input
 * that accepts decimals and writes back to the view model. The constructor finds each view and
 * sets fixed state, such as the hidden checkbox and the one-line description, and DoBind then
 * wires the views to view-model properties. A "new" label card is shown from the view model's
 * DisplayNewLabel flag, and the same flag also moves the input down through this holder's own
 * DisplayNewLabel property.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.ProgressIndicator;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;

namespace Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders
{
    public class PoDetailFeedItemViewHolder : BaseItemViewHolder<PoDetailFeedItemViewModel>
    {
        private readonly CheckBox itemComponentCheckbox;
        private readonly TextInputLayout itemComponentInputLayout;
        private readonly TextView itemComponentTitle;
        private readonly TextView itemComponentText;
        private readonly CardView itemComponentNewLabelLayout;
        private readonly TextView itemComponentNewLabelTextView;
        private readonly TextView itemComponentPriceTextView;

        private readonly SmEditTextDecimalFormatController QuantityController;

        private readonly Color linkColor = ResourceExtensions.GetColor(Resource.Color.purchaseOrderDetailLinkColor);
        private readonly int margin16 = ResourceExtensions.GetIntDimen(Resource.Dimension.library_default_margin);
        private readonly int margin28 = ResourceExtensions.GetIntDimen(Resource.Dimension.poFeedNewItemMargin);

        private bool _displayNewLabel;
        public bool DisplayNewLabel
        {
            get => _displayNewLabel;
            // Left padding is always margin16, and top padding is margin28 only while the label is
            // shown, so the input moves down when the label card appears and back up to 0 when it
            // hides. Right and bottom padding are reset to 0 each time.
            set
            {
                _displayNewLabel = value;
                itemComponentInputLayout.SetPadding(margin16, _displayNewLabel ? margin28 : 0, 0, 0);
            }
        }

        public string DescriptionValue
        {
            get => itemComponentText.Text;
            // The write is skipped when the incoming value equals the current text ignoring case,
            // so a change only in letter case, such as "Bolt" to "BOLT", leaves the displayed text
            // as it is.
            set
            {
                if (itemComponentText.Text == null || itemComponentText.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                itemComponentText.Text = value;
            }
        }

        public PoDetailFeedItemViewHolder(View itemView) : base(itemView)
        {
            itemComponentCheckbox = itemView.FindViewById<CheckBox>(Resource.Id.itemComponentCheckbox);
            itemComponentCheckbox.Visibility = ViewStates.Gone;

            itemComponentInputLayout = itemView.FindViewById<TextInputLayout>(Resource.Id.itemComponentInputLayout);

            itemComponentTitle = itemView.FindViewById<TextView>(Resource.Id.itemComponentTitle);

            itemComponentText = itemView.FindViewById<TextView>(Resource.Id.itemComponentText);
            itemComponentText.SetMaxLines(1);

            itemComponentPriceTextView = itemView.FindViewById<TextView>(Resource.Id.itemComponentPriceTextView);
            itemComponentPriceTextView.Visibility = ViewStates.Visible;

            itemComponentNewLabelLayout = itemView.FindViewById<CardView>(Resource.Id.itemComponentNewLabelLayout);
            itemComponentNewLabelTextView = itemView.FindViewById<TextView>(Resource.Id.itemComponentNewLabelTextView);

            // Quantity entry is limited to six whole and five decimal digits, so 123456.12345 is
            // the longest value accepted; the controller is null if the input layout is not found.
            QuantityController = itemComponentInputLayout?.EditText.FormatAsDecimal(maxWholeDigits: 6, maxDecimalDigits: 5);
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<PoDetailFeedItemViewModel>, PoDetailFeedItemViewModel> bindingSet)
        {
            bindingSet.Bind(itemComponentInputLayout)
                      .For(v => v.Hint)
                      .To(vm => vm.QuantityString);

            // This binding is two-way, so digits typed in the input flow back to Quantity, and
            // changes to Quantity reach the input.
            bindingSet.Bind(QuantityController)
                      .For(v => v.Number)
                      .To(vm => vm.Quantity)
                      .TwoWay();

            bindingSet.Bind(itemComponentTitle)
                      .For(v => v.Text)
                      .To(vm => vm.ItemNumber);

            // The description goes through DescriptionValue rather than straight to the text view,
            // so its case-insensitive equality check runs on every update.
            bindingSet.Bind(this)
                      .For(v => v.DescriptionValue)
                      .To(vm => vm.Desсription);

            bindingSet.Bind(itemComponentNewLabelLayout).For(v => v.BindVisible())
                      .To(vm => vm.DisplayNewLabel);

            bindingSet.Bind(this)
                      .For(v => v.DisplayNewLabel)
                      .To(vm => vm.DisplayNewLabel);

            bindingSet.Bind(itemComponentNewLabelTextView)
                      .For(v => v.Text)
                      .To(vm => vm.NewLabelText);

            bindingSet.Bind(itemComponentPriceTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Amount);
        }

        private void InvokeAccessCommand()
        {
            ViewModel.ShowMoreCommand.Execute(null);
        }
    }
}
