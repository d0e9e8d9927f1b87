/*
 * Displays a contract on a closable screen: a toolbar title and the full contract text, bound to
 * the view model's Title and Text respectively. InitView must assign both text views before DoBind
 * binds them.
 */
using Android.Views;
using AndroidX.Fragment.App;
using Android.OS;
using Microsoft.Extensions.Configuration;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Core.ViewModels;
using Android.Widget;
using System.Runtime.Versioning;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    [FragmentView(true)]
    [SupportedOSPlatform("android31.0")]
    public class OrderSummaryContractFragment : SMBaseClosableFragment<OrderSummaryContractViewModel>
    {
        private TextView toolbarTitleTextView;
        private TextView contractFullTextView;

        protected override int ResourceLayoutId => Resource.Layout.orders_summary_contract;

        protected override void InitView()
        {
            base.InitView();

            // Both views are looked up after the base view setup, because DoBind relies on these
            // fields being assigned.
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_text_view);
            contractFullTextView = View.FindViewById<TextView>(Resource.Id.contract_full_text_view);            
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderSummaryContractViewModel>, OrderSummaryContractViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            // Only the text of each view is bound, so the layout supplies everything else about
            // how they look.
            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(contractFullTextView).For(v => v.Text).To(vm => vm.Text);
        }
    }
}
