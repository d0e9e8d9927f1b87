/*
 * Shows one line item of an order: a title, a description, a quantity, a price and an extended
 * price, a separator and an optional PO link label. The constructor finds each child view once,
 * and DoBind ties each view one-way to a view model property. Both price fields follow the single
 * DisplayPrice flag, so they appear or vanish together.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Items;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class OrderItemsItemViewHolder
        : BaseItemViewHolder<OrderItemsItemViewModel>
    {
        private TextView orderDetailsPrice;
        private TextView orderDetailsItemId;
        private TextView orderDetailsDescription;
        private TextView orderDetailsQuantity;
        private TextView orderDetailsExtended;
        private View orderDetailsSeparator;
        private CardView itemPoLinkLabelLayout;
        private TextView itemPoLinkLabelTextView;


        public OrderItemsItemViewHolder(View itemView) : base(itemView)
        {
            orderDetailsPrice = itemView.FindViewById<TextView>(Resource.Id.orderDetailsPrice);
            orderDetailsItemId = itemView.FindViewById<TextView>(Resource.Id.orderDetailsItemId);
            orderDetailsDescription = itemView.FindViewById<TextView>(Resource.Id.orderDetailsDescription);
            orderDetailsQuantity = itemView.FindViewById<TextView>(Resource.Id.orderDetailsQuantity);
            orderDetailsExtended = itemView.FindViewById<TextView>(Resource.Id.orderDetailsExtended);
            orderDetailsSeparator = itemView.FindViewById<View>(Resource.Id.orderDetailsSeparator);
            itemPoLinkLabelLayout = itemView.FindViewById<CardView>(Resource.Id.itemPoLinkLabelLayout);
            itemPoLinkLabelTextView = itemView.FindViewById<TextView>(Resource.Id.itemPoLinkLabelTextView);
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderItemsItemViewModel>, OrderItemsItemViewModel> bindingSet)
        {
            bindingSet.Bind(orderDetailsItemId).For(v => v.Text).To(vm => vm.Title);
            // Text and visibility of the same view are bound separately, so Price is set even
            // while DisplayPrice hides the view.
            bindingSet.Bind(orderDetailsPrice).For(v => v.Text).To(vm => vm.Price);
            bindingSet.Bind(orderDetailsPrice).For(v => v.BindVisible()).To(vm => vm.DisplayPrice);
            bindingSet.Bind(orderDetailsDescription).For(v => v.Text).To(vm => vm.Description);
            bindingSet.Bind(orderDetailsQuantity).For(v => v.Text).To(vm => vm.QuantityString);
            bindingSet.Bind(orderDetailsExtended).For(v => v.Text).To(vm => vm.ExtendedPrice);
            bindingSet.Bind(orderDetailsExtended).For(v => v.BindVisible()).To(vm => vm.DisplayPrice);
            // The separator is hidden when IsLast is true, so the final row of the list has no
            // line beneath it.
            bindingSet.Bind(orderDetailsSeparator).For(v => v.BindHidden()).To(vm => vm.IsLast);
            // The label card and its text are bound separately: ShouldDisplayPoLinkLabel only
            // controls whether the card shows, and PoLinkLabel fills the text even while the card
            // is hidden.
            bindingSet.Bind(itemPoLinkLabelLayout).For(v => v.BindVisible()).To(vm => vm.ShouldDisplayPoLinkLabel);
            bindingSet.Bind(itemPoLinkLabelTextView).For(v => v.Text).To(vm => vm.PoLinkLabel);
        }
    }
}
