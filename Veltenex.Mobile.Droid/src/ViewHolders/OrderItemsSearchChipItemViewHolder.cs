/*
 * Binds one chip to a ChipItemViewModel. The title goes straight to a TextView. The applied flag
 * goes through this holder's own IsApplied property, whose setter recolours the chip's container.
 * The constructor finds both views in the inflated item view by resource id, and DoBind then wires
 * the two bindings.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.ViewHolders;

public class OrderItemsSearchChipItemViewHolder : BaseItemViewHolder<ChipItemViewModel>
{
    private TextView titleTextView;
    private View container;
    
    private readonly View itemView;

    private bool isApplied;
    /// <summary>
    /// Each set swaps the container's background tint: brandRed when applied, grayBackground
    /// otherwise. The tint is rebuilt on every set, even when the value has not changed.
    /// </summary>
    public bool IsApplied
    {
        get => isApplied;
        set
        {
            isApplied = value;

            var colorId = isApplied 
                ? Resource.Color.brandRed 
                : Resource.Color.grayBackground;
            
            var color = new Color(ContextCompat.GetColor(itemView?.Context, colorId));
            container.BackgroundTintList = ColorStateList.ValueOf(color);
        }
    }
    public OrderItemsSearchChipItemViewHolder(View itemView) : base(itemView)
    {
        this.titleTextView = 
            itemView.FindViewById<TextView>(Resource.Id.titleTextView);
        
        this.container = 
            itemView.FindViewById<View>(Resource.Id.container);
        
        this.itemView = itemView;
    }

    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ChipItemViewModel>, ChipItemViewModel> bindingSet)
    {
        bindingSet.Bind(titleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        bindingSet.Bind(this)
            .For(v => v.IsApplied)
            .To(vm => vm.IsApplied);
    }
}
