/*
 * Binds the section name label of a search-results header row to its view model's Text. The label
 * is found once per holder and reused for every item bound to it.
 */
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

namespace Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders;

/// <summary>
/// Section title row of the purchase-order item search.
/// </summary>
public class SearchItemsSectionItemViewHolder(View itemView) : BaseItemViewHolder<SearchItemsSectionFeedItemViewModel>(itemView)
{
    private readonly TextView sectionNameTextView = itemView.FindViewById<TextView>(Resource.Id.sectionNameTextView);

    protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<SearchItemsSectionFeedItemViewModel>, SearchItemsSectionFeedItemViewModel> bindingSet)
    {
        bindingSet.Bind(sectionNameTextView).For(v => v.Text).To(vm => vm.Text);
    }
}
