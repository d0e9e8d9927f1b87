/*
 * Shows the linked quotes of an order in a closable screen. InitView finds the toolbar title,
 * header text, add button and empty-state views, then builds the recycler view and its adapter.
 * DoBind ties those fields to the view model's title, header text, empty state, item collection
 * and commands. Navigation requests from the view model go through OnNavigateRequested, which
 * opens the order summary inside the home screen's navigation host, opens a closable create-quote
 * screen, or hands the dependencies dialog to the base class. The toolbar back action pops the
 * parent fragment manager's back stack.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;
using AndroidX.AppCompat.Widget;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Order.CreateQuote;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.LinkedQuotes
{
    /// <summary>
    /// Defines the <see cref="OrderLinkedQuotesFragment" />
    /// </summary>
    public class OrderLinkedQuotesFragment : SMBaseClosableFragment<OrderLinkedQuotesViewModel>
    {
        /// <summary>
        /// Used only as the ToolbarBackButtonResId override below.
        /// </summary>
        private const int DefaultToolbarId = int.MinValue;

        #pragma warning disable 0169
        /// <summary>
        /// The Init methods fill these view fields from the inflated layout, and DoBind reads them,
        /// so they stay null until InitView has run.
        /// </summary>
        private TextView toolbarTitleTextView;
        private TextView linkedQuotesCountTextView;
        private ImageButton addLinkedQuoteButton;
        private RecyclerView linkedQuotesRecyclerView;
        private AndroidX.ConstraintLayout.Widget.ConstraintLayout emptyView;
        private TextView emptyViewTitleTextView;
        private TextView emptyViewDescriptionTextView;
        /// <summary>
        /// InitRecyclerView builds this adapter around the view model's ItemsCollection, and DoBind
        /// then binds its Items and selection command to the same view model.
        /// </summary>
        private LinkedQuotesItemsAdapter adapter;

        /// <summary>
        /// Gets the ResourceLayoutId
        /// </summary>
        protected override int ResourceLayoutId => Resource.Layout.fragment_order_linked_quotes;

        /// <summary>
        /// Gets the ToolbarBackButtonResId
        /// </summary>
        protected override int ToolbarBackButtonResId => DefaultToolbarId;

        /// <summary>
        /// Back navigation pops one entry off the parent fragment manager synchronously. With an
        /// empty back stack the tap does nothing.
        /// </summary>
        protected override void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            if (ParentFragmentManager.BackStackEntryCount > 0)
                ParentFragmentManager.PopBackStackImmediate();
        }
        
        /// <summary>
        /// Only three routes are handled here. Any other route falls through the switch and is
        /// ignored, and it never reaches the base implementation.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            switch (navigationRoute)
            {
                case NavigationRoutes.OrderDependenciesDialog:
                    base.OnNavigateRequested(navigationRoute, navigationParam);
                    break;

                case NavigationRoutes.OrderDetail:
                    // The order summary goes into the home screen's nav host container through the
                    // home fragment's child manager, not through this fragment's own manager, so
                    // it appears inside the home screen.
                    var parentFragment = MainActivity.Instance.GetHomeFragmentInstance();
                    NavigateToFragment(
                        Resource.Id.homeNavHostFragment,
                        new OrderSummaryFragment(),
                        navigationParam,
                        parentFragment.ChildFragmentManager);
                    break;

                case NavigationRoutes.CreateLinkQuote:
                    // Creating a linked quote opens a new closable fragment that receives the
                    // navigation parameter unchanged.
                    var createLinkQuoteFragment = new OrderCreateQuoteFragment();
                    NavigateToClosableFragment(createLinkQuoteFragment, navigationParam);
                    break;
            }
        }

        /// <summary>
        /// The DoBind
        /// </summary>
        /// <param name="bindingSet">The bindingSet<see cref="global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet{global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment{OrderLinkedQuotesViewModel}, OrderLinkedQuotesViewModel}"/></param>
        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<OrderLinkedQuotesViewModel>, OrderLinkedQuotesViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            // Every bound view comes from InitView, so those fields must be set before binding.
            // The adapter's Items binding is one-way from the view model, and IsEmpty controls
            // whether the empty view is visible.
            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(emptyView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);
            bindingSet.Bind(emptyViewTitleTextView).For(v => v.Text).To(vm => vm.EmptyViewTitle);
            bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.EmptyViewDescription);
            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
            bindingSet.Bind(linkedQuotesCountTextView).For(v => v.Text).To(vm => vm.HeaderText);
            bindingSet.Bind(addLinkedQuoteButton).For(v => v.BindClick()).To(vm => vm.AddQuoteCommand);
        }

        /// <summary>
        /// The InitView
        /// </summary>
        protected override void InitView()
        {
            // Base setup runs before the lookups. The recycler view is set up last because its
            // adapter reads ViewModel.ItemsCollection, so the view model must already exist at
            // this point.
            base.InitView();
            InitToolbarContent();
            InitEmptyView();
            InitViewContent();
            InitRecyclerView();
        }

        /// <summary>
        /// The InitViewContent
        /// </summary>
        private void InitViewContent()
        {
             linkedQuotesCountTextView = View.FindViewById<TextView>(Resource.Id.linkedQuotesCountTextView);
             addLinkedQuoteButton = View.FindViewById<ImageButton>(Resource.Id.addLinkedQuotesButton);
        }

        /// <summary>
        /// The InitToolbarContent
        /// </summary>
        private void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.titleTextView);
        }

        /// <summary>
        /// The InitEmptyView
        /// </summary>
        private void InitEmptyView()
        {
            emptyView = View.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.emptyView);
            emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.emptyViewTitleTextView);
            emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.emptyViewDescriptionTextView);
        }

        private void InitRecyclerView()
        {
            linkedQuotesRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.linkedQuotesRecyclerView);
            // Items are laid out in a single vertical list with the hosting activity as context.
            // RequireActivity throws if the fragment is not attached.
            linkedQuotesRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            adapter = new LinkedQuotesItemsAdapter(ViewModel.ItemsCollection);
            linkedQuotesRecyclerView.SetAdapter(adapter);
            // GetDimension returns pixels as a float and the cast truncates, so 12.75 px becomes
            // 12. The two values set the spacing decoration around each item.
            var verticalMargin = (int)Resources.GetDimension(Resource.Dimension.linked_quote_item_default_space);
            var horizontalMargin = (int)Resources.GetDimension(Resource.Dimension.linked_quote_item_horizontal_space);
            linkedQuotesRecyclerView.AddItemDecoration(new SpacesItemDecoration(verticalMargin, horizontalMargin));
        }
    }
}
