/*
 * Binds one search result row to a SearchResultItemViewModel. Title and button text come straight
 * from the view model. The description goes through DescriptionValue so it can carry a trailing
 * link. The separator's hidden state follows IsLast. The add button's Click handler is attached
 * and detached in the layout-event overrides, and each tap runs the view model's AddCommand.
 */
using System;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.ViewHolders;

public class OrderItemsSearchItemViewHolder : BaseItemViewHolder<SearchResultItemViewModel>
{
    private TextView orderDetailsSearchTitle;
    private TextView orderDetailsSearchText;
    private MaterialButton orderDetailsSearchAddButton;
    private View orderDetailsSearchSeparator;

    /// <summary>
    /// The setter does nothing when the new value matches the current text, ignoring case.
    /// Otherwise it renders the value through AddViewholderEllipsizableLinkedText with the More
    /// label, the view model's DescriptionMaxLines and linkColor, and tapping the link runs
    /// ShowMoreCommand.
    /// </summary>
    public string DescriptionValue
    {
        get => orderDetailsSearchText.Text;
        set
        {
            if(orderDetailsSearchText.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                return;
            
            orderDetailsSearchText.AddViewholderEllipsizableLinkedText(value, AppStrings.More, ViewModel.DescriptionMaxLines,
                () => ViewModel.ShowMoreCommand.Execute(null), linkColor);
        }
    }

    /// <summary>
    /// Resolved once per holder as a field initializer, so it is ready before any description is
    /// set.
    /// </summary>
    private readonly Android.Graphics.Color linkColor = Resource.Color.link.GetColor();

    public OrderItemsSearchItemViewHolder(View itemView) : base(itemView)
    {
        this.orderDetailsSearchTitle =
            itemView.FindViewById<TextView>(Resource.Id.orderDetailsSearchTitle);

        this.orderDetailsSearchText =
            itemView.FindViewById<TextView>(Resource.Id.orderDetailsSearchText);
        
        this.orderDetailsSearchAddButton =
            itemView.FindViewById<MaterialButton>(Resource.Id.orderDetailsSearchAddButton);
        
        this.orderDetailsSearchSeparator =
            itemView.FindViewById<View>(Resource.Id.orderDetailsSearchSeparator);
    }
    
    /// <summary>
    /// This must stay paired with UnsubscribeForLayoutEvents. Subscribing twice without
    /// unsubscribing attaches AddButtonClicked twice, so AddCommand would run twice per tap.
    /// </summary>
    public override void SubscribeForLayoutEvents()
    {
        base.SubscribeForLayoutEvents();

        orderDetailsSearchAddButton.Click += AddButtonClicked;
    }

    public override void UnsubscribeForLayoutEvents()
    {
        base.UnsubscribeForLayoutEvents();

        orderDetailsSearchAddButton.Click -= AddButtonClicked;
    }

    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<SearchResultItemViewModel>, SearchResultItemViewModel> bindingSet)
    {
        bindingSet.Bind(orderDetailsSearchTitle)
            .For(v => v.Text)
            .To(vm => vm.Title);

        bindingSet.Bind(this)
            .For(t => t.DescriptionValue)
            .To(vm => vm.Description);

        bindingSet.Bind(orderDetailsSearchAddButton)
            .For(v => v.Text)
            .To(vm => vm.ButtonTitle);

        bindingSet.Bind(orderDetailsSearchSeparator)
            .For(v => v.BindHidden())
            .To(vm => vm.IsLast);
    }

    private void AddButtonClicked(object? sender, EventArgs e)
    {
        ViewModel.AddCommand.Execute(null);
    }
}
