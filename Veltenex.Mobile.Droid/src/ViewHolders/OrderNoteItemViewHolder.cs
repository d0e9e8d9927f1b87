/*
 * Binds one order note row to an OrderNoteItemViewModel. Its Date, Author, Title and Text go into
 * four TextViews that the constructor finds once. The note text is bound twice: once as the view's
 * text, and once through StringVisibilityGoneConverter as its hidden state. So one string decides
 * both what the note shows and whether the note view is shown.
 */
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Notes;

namespace Veltenex.Mobile.Droid.ViewHolders;

public class OrderNoteItemViewHolder : BaseItemViewHolder<OrderNoteItemViewModel>
{
    private TextView dateTextView;
    private TextView authorTextView;
    private TextView titleTextView;
    private TextView noteTextView;
    
    public OrderNoteItemViewHolder(View itemView) : base(itemView)
    {
        this.dateTextView = 
            itemView.FindViewById<TextView>(Resource.Id.dateTextView);
        
        this.authorTextView = 
            itemView.FindViewById<TextView>(Resource.Id.authorTextView);
        
        this.titleTextView = 
            itemView.FindViewById<TextView>(Resource.Id.titleTextView);
        
        this.noteTextView = 
            itemView.FindViewById<TextView>(Resource.Id.noteTextView);
    }

    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderNoteItemViewModel>, OrderNoteItemViewModel> bindingSet)
    {
        bindingSet.Bind(dateTextView)
            .For(v => v.Text)
            .To(vm => vm.Date);

        bindingSet.Bind(authorTextView)
            .For(v => v.Text)
            .To(vm => vm.Author);

        bindingSet.Bind(titleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);
        
        bindingSet.Bind(noteTextView)
            .For(v => v.Text)
            .To(vm => vm.Text);

        // This second binding on noteTextView reads the same Text property as the one above. Both
        // must keep the same source so that visibility stays in step with the content.
        bindingSet.Bind(noteTextView)
            .For(v => v.BindHidden())
            .To(vm => vm.Text)
            .WithConversion<StringVisibilityGoneConverter>();
    }
}
