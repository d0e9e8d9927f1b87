/*
 * Shows an order summary request in a closable fragment: it looks up the toolbar title and
 * contract text views, then binds their Text from the view model's Title and Text.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Receipt;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Collections;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class OrderSummaryRequestFragment : SMBaseClosableFragment<OrderSummaryRequestViewModel>
    {
        TextView toolbarTitleTextView;
        TextView contractFullTextView;

        protected override int ResourceLayoutId => Resource.Layout.fragment_order_summary_request;

        protected override void InitView()
        {
            // Both lookups below must finish before DoBind runs, because DoBind hands these fields
            // to Bind and would otherwise get null views.
            base.InitView();
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_text_view);
            contractFullTextView = View.FindViewById<TextView>(Resource.Id.contract_full_text_view);
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderSummaryRequestViewModel>, OrderSummaryRequestViewModel> bindingSet)
        {
            // The base bindings go into the set first, and the two text bindings are then added to
            // that same set.
            base.DoBind(bindingSet);
            
            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(contractFullTextView).For(v => v.Text).To(vm => vm.Text);
        }
    }
}
