/*
 * Shows a search screen for order items, with a row of filter chips, a results list and an
 * empty-state panel. The query text is bound two-way to SearchQuery. A search starts either from
 * the search button or from the keyboard's search action. Both paths go through PerformSearch,
 * which clears focus, hides the keyboard and starts SearchCommand. The results, chips and
 * empty-state panel all change only through bindings to the view model. Navigation requests from
 * the view model are mapped to four closable add-item screens. Dispose removes the listener and
 * the click handler that InitView attached.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd
{
    /// <summary>
    /// Implements the editor-action listener so the fragment itself receives the keyboard's action
    /// key from the search field.
    /// </summary>
    public class SearchForItemsFragment : SMBaseClosableFragment<SearchForItemsViewModel>,
        TextView.IOnEditorActionListener
    {
        #region Controls

        private TextView? toolbarTitleTextView;
        private RecyclerView? chipsItemsRecyclerView;
        private OrderItemsSearchChipItemsAdapter? chipItemsAdapter;

        private RecyclerView? searchItemsRecyclerView;
        private OrderItemsSearchItemsAdapter? adapter;

        private MaterialButton? orderDetailsSearchButton;
        private TextInputLayout? orderDetailsSearchInputLayout;

        private ConstraintLayout? emptyView;
        private TextView? emptyViewTitleTextView;
        private TextView? emptyViewDescriptionTextView;

        #endregion

        #region Properties

        protected override int ResourceLayoutId => Resource.Layout.search_for_items_fragment;
        protected override int ToolbarBackButtonResId => int.MinValue;

        #endregion

        #region Init

        /// <summary>
        /// Returns true only for the Search action, which marks the event as handled. Any other
        /// action, such as Done or Next, returns false so Android's default handling still runs.
        /// </summary>
        public bool OnEditorAction(TextView? v, [GeneratedEnum] ImeAction actionId, KeyEvent? e)
        {
            if (actionId == ImeAction.Search)
            {
                PerformSearch(v);
                return true;
            }

            return false;
        }

        protected override void InitView()
        {
            base.InitView();

            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);

            orderDetailsSearchButton = View.FindViewById<MaterialButton>(Resource.Id.order_details_search_btn);
            // Subscribed here and unsubscribed in Dispose, so each InitView call must be paired
            // with a disposal.
            orderDetailsSearchButton.Click += OrderDetailsSearchButtonOnClick;

            orderDetailsSearchInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.order_details_search_et_layout);
            // Registers this fragment as the listener, which routes the keyboard search key to
            // OnEditorAction.
            orderDetailsSearchInputLayout?.EditText?.SetOnEditorActionListener(this);

            emptyView = View.FindViewById<ConstraintLayout>(Resource.Id.empty_search_cl);
            emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.empty_search_title_tv);
            emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.empty_search_description_tv);

            // The chip adapter reads ViewModel.ChipsCollection when it is created, so the view
            // model must already be set when InitView runs.
            InitChipsItemsRecyclerView();
            InitRecyclerView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the listener reference so the EditText no longer points back to this
                // fragment. This happens only when disposing is true.
                orderDetailsSearchInputLayout?.EditText?.SetOnEditorActionListener(null);
                orderDetailsSearchButton.Click -= OrderDetailsSearchButtonOnClick;
            }

            // Base disposal runs last, after this fragment's own handlers have been detached.
            base.Dispose(disposing);
        }

        #endregion

        #region Events

        /// <summary>
        /// The base handler runs first. Any route outside the four listed ones yields null, and
        /// this fragment then does not navigate.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object? navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            Fragment? fragment = navigationRoute switch
            {
                NavigationRoutes.AddEditItemsNew => new AddNewItemFragment(),
                NavigationRoutes.AddNewLabor => new AddNewLaborFragment(),
                NavigationRoutes.AddNewTemplate => new AddNewTemplateFragment(),
                NavigationRoutes.AddNewFlatRate => new AddNewFlatRateFragment(),
                _ => null
            };

            if (fragment != null)
            {
                // Passes the navigation parameter through unchanged to the new closable fragment.
                NavigateToClosableFragment(fragment, navigationParam);
            }
        }

        #endregion

        #region Bindings

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<SearchForItemsViewModel>, SearchForItemsViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title)
                .OneWay();

            bindingSet.Bind(chipItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.ChipsCollection)
                .OneWay();

            // Forwards chip taps to ChipSelectedCommand, which is how the filter selection reaches
            // the view model.
            bindingSet.Bind(chipItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.ChipSelectedCommand);

            bindingSet.Bind(adapter)
                .For(v => v.Items)
                .To(vm => vm.ItemsCollection)
                .OneWay();

            bindingSet.Bind(orderDetailsSearchButton)
                .For(v => v.Text)
                .To(vm => vm.SearchPlaceholderString);

            // OneTime, so the hint is set once at bind time, and later changes to
            // SearchPlaceholderString do not update it.
            bindingSet.Bind(orderDetailsSearchInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.SearchPlaceholderString)
                .OneTime();

            // Keeps SearchQuery in step with the typed text, so SearchCommand sees the current
            // query without reading the view directly.
            bindingSet.Bind(orderDetailsSearchInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.SearchQuery)
                .TwoWay();

            // The empty-state panel is shown or hidden according to IsSearchEmpty.
            bindingSet.Bind(emptyView)
                .For(v => v.BindVisible())
                .To(vm => vm.IsSearchEmpty);

            bindingSet.Bind(emptyViewTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.EmptyViewTitle);

            bindingSet.Bind(emptyViewDescriptionTextView)
                .For(v => v.Text)
                .To(vm => vm.EmptyViewDescription);
        }

        #endregion

        #region Listeners

        private void OrderDetailsSearchButtonOnClick(object? sender, EventArgs e)
        {
            // Passes the EditText, not the button, so PerformSearch takes focus away from the
            // input field itself.
            PerformSearch(orderDetailsSearchInputLayout?.EditText);
        }

        #endregion

        #region Helpers

        private void InitRecyclerView()
        {
            searchItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.order_details_search_rv);
            searchItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));

            adapter = new OrderItemsSearchItemsAdapter();

            searchItemsRecyclerView.SetAdapter(adapter);
        }

        private void InitChipsItemsRecyclerView()
        {
            chipsItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.filter_chips_rv);
            // Lays the chips out as a horizontal row, not reversed.
            chipsItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity(), LinearLayoutManager.Horizontal, false));

            chipItemsAdapter = new OrderItemsSearchChipItemsAdapter(ViewModel.ChipsCollection, RequireActivity());

            chipsItemsRecyclerView.SetAdapter(chipItemsAdapter);

            // GetDimension returns pixels as a float, and the cast truncates it; for example, 4.5
            // becomes 4.
            int marginBottom = (int)Resources.GetDimension(Resource.Dimension.padding_micro);

            // Adds no vertical padding, only the bottom margin below each chip.
            chipsItemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(verticalPadding: 0, marginBottom));
        }

        private void PerformSearch(View? view)
        {
            // Focus is cleared before the keyboard is hidden, so the field is not left in an
            // editing state.
            view?.ClearFocus();

            HiddenKeyboard(view);

            // The returned task is not awaited, so PerformSearch returns before the search
            // finishes. Results reach the screen only through the bound ItemsCollection and
            // IsSearchEmpty.
            ViewModel.SearchCommand.ExecuteAsync(null);
        }

        #endregion
    }
}
