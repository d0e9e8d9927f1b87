/*
 * Binds one order system row to an OrderSystemItemViewModel. SerialNumber, Title and Description
 * go into three TextViews found in the constructor. Description is bound twice: once as text, and
 * once through StringVisibilityGoneConverter as the description view's hidden state. So the same
 * string drives both the content and whether that view is shown.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;

namespace Veltenex.Mobile.Droid.ViewHolders;

public class OrderSystemItemViewHolder : BaseItemViewHolder<OrderSystemItemViewModel>
{
    private TextView serialNumberTextView;
    private TextView titleTextView;
    private TextView descriptionTextView;
    
    private CardView layoutRootCardView;
    
    public OrderSystemItemViewHolder(View itemView) : base(itemView)
    {
        this.serialNumberTextView =
            itemView.FindViewById<TextView>(Resource.Id.serialNumberTextView);
        
        this.titleTextView =
            itemView.FindViewById<TextView>(Resource.Id.titleTextView);
        
        this.descriptionTextView =
            itemView.FindViewById<TextView>(Resource.Id.descriptionTextView);
    }

    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderSystemItemViewModel>, OrderSystemItemViewModel> bindingSet)
    {
        bindingSet.Bind(serialNumberTextView)
            .For(v => v.Text)
            .To(vm => vm.SerialNumber);

        bindingSet.Bind(titleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        bindingSet.Bind(descriptionTextView)
            .For(v => v.Text)
            .To(vm => vm.Description);

        // Reads the same Description property as the text binding above, passing it through
        // StringVisibilityGoneConverter before it reaches BindHidden.
        bindingSet.Bind(descriptionTextView)
            .For(v => v.BindHidden())
            .To(vm => vm.Description)
            .WithConversion<StringVisibilityGoneConverter>();
    }
}
