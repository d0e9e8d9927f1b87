/*
 * Sets up a vertical list over the view model's item collection with spacing decorations. It binds
 * the adapter's items and selection command, and shows the empty view in place of the list when
 * IsEmpty is true. DoBind uses the adapter and views found in InitView, so it relies on InitView
 * having run first.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;

/// <summary>
/// A page of the home tab: the day's work list (orders, appointments, section titles) with an
/// empty state; subclasses open what the user picks.
/// </summary>
public abstract class HomeFeedBaseFragment<TViewModel> : SMBaseBaseFragment<TViewModel>
    where TViewModel : HomeSubPageViewModel<HomeItemViewModel>
{
    private HomeItemsAdapter adapter;
    private View emptyView;
    private TextView emptyViewTitleTextView;
    private TextView emptyViewDescriptionTextView;

    protected override int ResourceLayoutId => Resource.Layout.fragment_home_feed;

    public RecyclerView RecyclerView { get; private set; }

    protected override void InitView()
    {
        base.InitView();

        RecyclerView = View.FindViewById<RecyclerView>(Resource.Id.homeFeedRecyclerView);
        RecyclerView.SetLayoutManager(new LinearLayoutManager(RequireContext()));
        adapter = new HomeItemsAdapter(ViewModel.ItemsCollection);
        RecyclerView.SetAdapter(adapter);

        // Section spacing uses offset16 and item spacing offset8. The cast truncates the
        // dimensions to whole pixels, so 16.5 px becomes 16.
        var sectionPadding = (int)Resources.GetDimension(Resource.Dimension.offset16);
        var itemPadding = (int)Resources.GetDimension(Resource.Dimension.offset8);
        RecyclerView.AddItemDecoration(new SpacesPendingItemDecoration(sectionPadding, itemPadding, sectionPadding));

        emptyView = View.FindViewById<View>(Resource.Id.homeFeedEmptyView);
        emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.homeFeedEmptyTitleTextView);
        emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.homeFeedEmptyDescriptionTextView);
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<TViewModel>, TViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        // The binding is one-way: the adapter follows the view model's collection but never writes
        // back to it.
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        // The list and the empty view are bound to the same flag in opposite senses, so exactly
        // one of them shows.
        bindingSet.Bind(RecyclerView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);
        bindingSet.Bind(emptyView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);
        bindingSet.Bind(emptyViewTitleTextView).For(v => v.Text).To(vm => vm.EmptyViewTitle);
        bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.EmptyViewDescription);
    }
}
