/*
 * List screen for service history records. InitView finds the toolbar title, empty-state view,
 * RecyclerView, filter button and header views, and builds the adapter over the view model's
 * ItemsCollection; a second later it attaches a badge to the filter button. DoBind then connects
 * all of these views to the view model. The HasFilter property is bound two-way to the view model
 * and drives the badge's visibility. Navigation requests from the view model either go back, open
 * the filters screen, or show an order summary inside the home screen's container.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Badge;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

namespace Veltenex.Mobile.Droid.Views.Fragments.ServiceHistory
{
    public class ServiceHistoryListFragment : SMBaseBaseFragment<ServiceHistoryListViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_service_history_item_list;
        protected override int ToolbarId => Resource.Id.serviceHistoryToolbar;
        protected override bool HasOptionsMenu => false;
        protected override bool ShowTitleOnToolbar => false;

        private TextView toolbarTitleTextView;

        private ServiceHistoryItemsAdapter adapter;
        private RecyclerView serviceHistoryRecyclerView;

        private ConstraintLayout emptyView;
        private TextView emptyViewTitleTextView;
        private TextView emptyViewDescriptionTextView;
        
        private TextView showingTextView;
        private ImageButton filterImageButton;
        private LinearLayout filteringContainerLayout;
        
        private BadgeDrawable badgeDrawable;

        /// <summary>
        /// Backing field for HasFilter; it keeps the latest value even while badgeDrawable does not
        /// exist yet, so the delayed badge creation can read it.
        /// </summary>
        private bool hasFilter;

        public bool HasFilter
        {
            get { return hasFilter; }
            set
            {
                // SetField reports whether the value changed, and the badge is updated only on a
                // change; the null-conditional skips the update during the first second, before
                // the badge has been created.
                if (SetField(ref hasFilter, value))
                {
                    badgeDrawable?.SetVisible(hasFilter);
                }
            }
        }
        
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            switch (navigationRoute)
            {
                case NavigationRoutes.GoBack:

                    // Pops only when there is an entry to pop, then calls ExecuteGoBackCommand
                    // whether or not anything was popped.
                    if (ParentFragmentManager.BackStackEntryCount > 0)
                    {
                        ParentFragmentManager.PopBackStackImmediate();
                    }
                    ExecuteGoBackCommand();
                    
                    break;

                case NavigationRoutes.ServiceHistoryFilters:
                    var filtersFragment = new ServiceHistoryFiltersFragment();

                    NavigateToClosableFragment(filtersFragment, navigationParam);
                    break;
                case NavigationRoutes.ServiceHistoryItemDetails:
                    // The summary is placed into the home fragment's container through that
                    // fragment's ChildFragmentManager, not through this fragment's manager.
                    var parent = MainActivity.Instance.GetHomeFragmentInstance();
                    NavigateToFragment(Resource.Id.homeFragmentContainerView, new OrderSummaryFragment(), navigationParam, parent.ChildFragmentManager);
                    
                    break;
            }
        }
        
        public virtual void ExecuteGoBackCommand()
        {
            // Returns without doing anything if the view is gone or the view model is missing, so
            // a late call has no effect.
            if (View == null || ViewModel == null)
            {
                return;
            }

            HiddenKeyboard(View);

            // TimeSpan.FromMilliseconds(100).Milliseconds is 100, so the command runs about 100 ms
            // after the keyboard is asked to hide.
            View.PostDelayed(() => ViewModel.GoBackCommand.Execute(null), TimeSpan.FromMilliseconds(100).Milliseconds);
        }

        protected override void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar back arrow only pops the parent back stack; unlike the GoBack route, it
            // does not run GoBackCommand.
            if (ParentFragmentManager.BackStackEntryCount > 0)
            {
                ParentFragmentManager.PopBackStackImmediate();
            }
        }

        protected override void ViewModelCreated()
        {
            // Set before base.ViewModelCreated, so the banner container id is already in place
            // when the base logic runs.
            ViewModel.ErrorBannerContainerIdentifier = Resource.Id.myItemDetailsListTopErrorBannerViewContainer;
            
            base.ViewModelCreated();
        }

        protected override void InitView()
        {
            base.InitView();
            InitToolbarContent();
            
            InitEmptyView();
            InitRecyclerView();
        
            filteringContainerLayout = View.FindViewById<LinearLayout>(Resource.Id.filteringConatiner);
            showingTextView = View.FindViewById<TextView>(Resource.Id.showingTextView);
            filterImageButton = View.FindViewById<ImageButton>(Resource.Id.filterButton);

            // The badge is created after a 1000 ms delay and reads hasFilter as it stands at that
            // moment; any HasFilter change before then only updates the field.
            filterImageButton.PostDelayed(() => {
                badgeDrawable = BadgeDrawable.Create(filterImageButton.Context);
                badgeDrawable.SetVisible(hasFilter);
                BadgeUtils.AttachBadgeDrawable(badgeDrawable, filterImageButton);
            }, 1000);
        }

        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<ServiceHistoryListViewModel>, ServiceHistoryListViewModel> bindingSet)
        {
            base.DoBind(bindingSet);
            
            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title)
                .OneWay();

            // The adapter already received ItemsCollection in InitRecyclerView; this one-way
            // binding keeps its Items in step if the view model replaces the collection.
            bindingSet.Bind(adapter)
                .For(v => v.Items)
                .To(vm => vm.ItemsCollection)
                .OneWay();
            
            bindingSet
                .Bind(adapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.ItemSelectedCommand);
            bindingSet.Bind(filteringContainerLayout)
                .For(v => v.BindHidden())
                .To(vm => vm.IsHeaderHidden);
            
            bindingSet.Bind(emptyView)
                .For(v => v.BindVisible())
                .To(vm => vm.IsEmpty);

            bindingSet.Bind(emptyViewTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.NoRecordsTitle);

            bindingSet.Bind(emptyViewDescriptionTextView)
                .For(v => v.Text)
                .To(vm => vm.NoRecordsMessage);
            
            bindingSet.Bind(filterImageButton)
                .For(v => v.BindClick())
                .To(vm => vm.OpenFiltersCommand);

            // Two-way binding of this fragment's own HasFilter property to the view model's, and
            // that binding is what toggles the badge.
            bindingSet.Bind(this)
                .For(v => v.HasFilter)
                .To(vm => vm.HasFilter)
                .TwoWay();

            bindingSet.Bind(showingTextView)
                .For(v => v.Text)
                .To(vm => vm.RecordsCounter);
        }

        private void InitRecyclerView() {
            serviceHistoryRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.recyclerViewServiceHistory);
            
            serviceHistoryRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            
            // ViewModel must already exist here, because its ItemsCollection seeds the adapter
            // before any binding is set up.
            adapter = new ServiceHistoryItemsAdapter(ViewModel.ItemsCollection);
            
            serviceHistoryRecyclerView.SetAdapter(adapter);

            // Separator sizes are read from dimension resources and truncated to whole pixels for
            // the spacing decoration.
            var horizontalSpaceHeightPx = (int)Resources.GetDimension(Resource.Dimension.products_list_horizontal_separator_height);
            var verticalSpaceHeightPx = (int)Resources.GetDimension(Resource.Dimension.products_list_vertical_separator_height);
            var itemDecoration = new SpacesItemDecoration(horizontalSpaceHeightPx, verticalSpaceHeightPx);
            serviceHistoryRecyclerView.AddItemDecoration(itemDecoration);
        }

        private void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.myItemLIstTitleTextView);
        }

        private void InitEmptyView()
        {
            emptyView = View.FindViewById<ConstraintLayout>(Resource.Id.noMyItemsLoadedView);
            emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.noRecordsTitleTextView);
            emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.noRecordsDescriptionTextView);
        }
    }
}
