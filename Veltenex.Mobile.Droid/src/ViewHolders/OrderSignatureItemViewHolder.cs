/*
 * Binds one signature row to a SignatureItemViewModel. The constructor finds the row's views in
 * the inflated item view by resource id. DoBind then maps Title, Author and Description one to one
 * onto their TextViews.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;

namespace Veltenex.Mobile.Droid.ViewHolders;

public class OrderSignatureItemViewHolder : BaseItemViewHolder<SignatureItemViewModel>
{
    private TextView titleTextView;
    private TextView authorTextView;
    private TextView descriptionTextView;
    private ImageView previewImageView;
    
    public OrderSignatureItemViewHolder(View itemView) : base(itemView)
    {
        this.titleTextView = 
            itemView.FindViewById<TextView>(Resource.Id.titleTextView);
        
        this.authorTextView = 
            itemView.FindViewById<TextView>(Resource.Id.authorTextView);
        
        this.descriptionTextView = 
            itemView.FindViewById<TextView>(Resource.Id.descriptionTextView);
        
        this.previewImageView = 
            itemView.FindViewById<ImageView>(Resource.Id.previewImageView);
    }

    /// <summary>
    /// These are three plain text bindings with no converters, so each TextView shows the matching
    /// view model string unchanged.
    /// </summary>
    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<SignatureItemViewModel>, SignatureItemViewModel> bindingSet)
    {
        bindingSet.Bind(titleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);
        
        bindingSet.Bind(authorTextView)
            .For(v => v.Text)
            .To(vm => vm.Author);
        
        bindingSet.Bind(descriptionTextView)
            .For(v => v.Text)
            .To(vm => vm.Description);
    }
}
