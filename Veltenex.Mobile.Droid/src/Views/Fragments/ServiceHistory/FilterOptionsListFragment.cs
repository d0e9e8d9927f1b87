/*
 * Lists service history filter options in a closable fragment. InitView finds the toolbar title
 * and a recycler view, gives the recycler view a vertical list layout, and attaches an adapter
 * seeded with the view model's ItemsCollection. DoBind then ties the title, the adapter's items
 * and its selection command to FilterOptionsListViewModel, so a tapped row reaches
 * ItemSelectedCommand through the adapter's SelectionChangedCommand.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Mobile.Core.Mvvm.Droid.Bindings;
using Veltenex.Mobile.Droid.Views.Fragments;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions;
using Veltenex.Mobile.Core.ViewModels;

namespace Veltenex.Mobile.Droid.Views.Fragments.ServiceHistory
{
    public class FilterOptionsListFragment : SMBaseClosableFragment<FilterOptionsListViewModel>
    {
        /// <summary>
        /// Returned as ToolbarBackButtonResId in place of a Resource.Id value.
        /// </summary>
        private const int DefaultToolbarId = int.MinValue;

        TextView toolbarTitleTextView;
        RecyclerView filterOptionsRecyclerView;
        ServiceHistoryFilterOptionsAdapter adapter;

        protected override int ResourceLayoutId => Resource.Layout.fragment_service_history_filter_options;
        protected override int ToolbarBackButtonResId => DefaultToolbarId;

        protected override void InitView()
        {
            base.InitView();

            // The toolbar view and the adapter must both exist before DoBind, which binds each of
            // them.
            InitToolbarContent();
            InitRecyclerView();
        }

        protected override void DoBind (BaseBindingDescriptionSet<BaseFragment<FilterOptionsListViewModel>, FilterOptionsListViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
            // No binding mode is given here, unlike the explicit OneWay on the receipt list, so
            // the binding library's default mode applies.
            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection);
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        }

        private void InitToolbarContent ()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_text_view);
        }

        private void InitRecyclerView ()
        {
            filterOptionsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.filter_options_recycler_view);
            filterOptionsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            // ViewModel must already be set here, since its ItemsCollection seeds the adapter
            // before any binding exists.
            adapter = new ServiceHistoryFilterOptionsAdapter(ViewModel.ItemsCollection);
            filterOptionsRecyclerView.SetAdapter(adapter);
        }
    }
}
