/*
 * Binds one payment transaction row to an OrderTransactionItemViewModel. Date, Amount and
 * CheckInfo fill three TextViews, while Type alone drives the icon and the check info card. Type
 * goes through TransactionTypeToDrawableIdConverter to pick the icon's drawable. It also goes
 * through TransactionTypeToVisibilityBoolConverter twice, to set the icon's visible state and the
 * card's hidden state.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Droid.Converters;

namespace Veltenex.Mobile.Droid.ViewHolders;

public class OrderTransactionItemViewHolder : BaseItemViewHolder<OrderTransactionItemViewModel>
{
    private ImageView itemTypeImageView;
    private CardView checkInfoCardView;
    private TextView checkInfoTextView;
    private TextView dateTextView;
    private TextView amountTextView;
    
    public OrderTransactionItemViewHolder(View itemView) : base(itemView)
    {
        this.itemTypeImageView =
            itemView.FindViewById<ImageView>(Resource.Id.itemTypeImageView);
        
        this.checkInfoCardView =
            itemView.FindViewById<CardView>(Resource.Id.checkInfoCardView);
        
        this.checkInfoTextView =
            itemView.FindViewById<TextView>(Resource.Id.checkInfoTextView);
        
        this.dateTextView =
            itemView.FindViewById<TextView>(Resource.Id.dateTextView);
        
        this.amountTextView =
            itemView.FindViewById<TextView>(Resource.Id.amountTextView);
    }

    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderTransactionItemViewModel>, OrderTransactionItemViewModel> bindingSet)
    {
        bindingSet.Bind(dateTextView)
            .For(v => v.Text)
            .To(vm => vm.Date);

        bindingSet.Bind(amountTextView)
            .For(v => v.Text)
            .To(vm => vm.Amount);

        bindingSet.Bind(checkInfoTextView)
            .For(v => v.Text)
            .To(vm => vm.CheckInfo);
        
        // The drawable id is derived from Type by the converter rather than bound from its own
        // view model property.
        bindingSet.Bind(itemTypeImageView)
            .For(v => v.BindDrawableId())
            .To(vm => vm.Type)
            .WithConversion<TransactionTypeToDrawableIdConverter>();
        
        bindingSet.Bind(itemTypeImageView)
            .For(v => v.BindVisible())
            .To(vm => vm.Type)
            .WithConversion<TransactionTypeToVisibilityBoolConverter>();
        
        // This binding uses the same converter output as the icon's BindVisible binding but
        // applies it to BindHidden. So one Type value sets the icon and the card in opposite
        // directions: when the icon is visible, the card is hidden.
        bindingSet.Bind(checkInfoCardView)
            .For(v => v.BindHidden())
            .To(vm => vm.Type)
            .WithConversion<TransactionTypeToVisibilityBoolConverter>();
    }
}
