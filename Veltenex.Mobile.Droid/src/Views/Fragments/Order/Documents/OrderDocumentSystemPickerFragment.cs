/*
 * Shows a closable list of order systems for a document, driven by
 * OrderDocumentSystemPickerViewModel. InitView looks up the layout's views and builds the adapter
 * over the view model's ItemsCollection. DoBind then ties those same fields to the view model's
 * texts, items, long-press command and IsEmpty flag, so it relies on InitView having filled them
 * first. A request for the AddOrderSystemPage route opens the system create-or-edit screen.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;

using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;

using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Systems;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Documents
{
    public class OrderDocumentSystemPickerFragment : SMBaseClosableFragment<OrderDocumentSystemPickerViewModel>
    {
        private const int DefaultToolbarId = int.MinValue;

        private TextView? toolbarTitleTextView;
        private TextView infoTextView;
        private RecyclerView? systemsRecyclerView;
        private OrderSystemsItemsAdapter adapter;

        private ConstraintLayout emptyView;
        private TextView emptyViewTitleTextView;
        private TextView emptyViewDescriptionTextView;
        private CardView infoCardView;

        protected override int ResourceLayoutId => Resource.Layout.order_document_system_picker_fragment;
        protected override int ToolbarBackButtonResId => DefaultToolbarId;

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            // The base handler runs first for every route, and only AddOrderSystemPage gets extra
            // handling here.
            base.OnNavigateRequested(navigationRoute, navigationParam);

            if (navigationRoute == NavigationRoutes.AddOrderSystemPage)
            {
                // A new fragment instance is made on each request, and the navigation parameter is
                // passed through unchanged.
                var destinationFragment = new CreateOrEditOrderSystemFragment();
                NavigateToClosableFragment(destinationFragment, navigationParam);
            }
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderDocumentSystemPickerViewModel>, OrderDocumentSystemPickerViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            // Bind toolbar
            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);

            // Bind info label
            bindingSet.Bind(infoTextView).For(v => v.Text).To(vm => vm.HintMessage);

            // Bind systems adapter
            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            // Long presses on list items go to the view model's LongPressCommand.
            bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.LongPressCommand);

            // With IsEmpty true the list is hidden. A false fallback keeps it shown while IsEmpty
            // has no value.
            bindingSet.Bind(systemsRecyclerView).For(v => v.BindHidden()).To(vm => vm.IsEmpty).WithFallback(false);

            // The info card follows the same IsEmpty rule as the list, so it disappears together
            // with it.
            bindingSet.Bind(infoCardView).For(v => v.BindHidden()).To(vm => vm.IsEmpty).WithFallback(false);

            // This is the inverse of the two bindings above. The empty-state container shows only
            // when IsEmpty is true, and it stays hidden under the false fallback.
            bindingSet.Bind(emptyView).For(v => v.BindVisible()).To(vm => vm.IsEmpty).WithFallback(false);

            bindingSet.Bind(emptyViewTitleTextView).For(v => v.Text).To(vm => vm.NoSystemsTitle);
            bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.NoSystemsDescription);
        }

        protected override void InitView()
        {
            base.InitView();

            // Each Init method only looks up its own views, but the RecyclerView setup also reads
            // ViewModel to seed the adapter.
            InitToolbarContent();
            InitInfoViews();
            InitSystemsRecyclerView();
            InitEmptyView();
        }

        private void InitInfoViews()
        {
            infoTextView = View.FindViewById<TextView>(Resource.Id.info_text_view);
            infoCardView = View.FindViewById<CardView>(Resource.Id.info_card_view);
        }

        private void InitSystemsRecyclerView()
        {
            systemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.systems_recycler_view);
            systemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            // The adapter starts with the current ItemsCollection, so items appear before DoBind's
            // one-way Items binding is in place.
            adapter = new OrderSystemsItemsAdapter(ViewModel.ItemsCollection);
            systemsRecyclerView.SetAdapter(adapter);

            // Both spacings come from the same size_12 dimension. GetDimension returns a float,
            // which the cast truncates to whole pixels.
            int itemHorizontalSpacing = (int)Resources.GetDimension(Resource.Dimension.size_12);
            int itemVerticalSpacing = (int)Resources.GetDimension(Resource.Dimension.size_12);
            // The decoration takes the vertical spacing first and the horizontal spacing second.
            systemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(itemVerticalSpacing, itemHorizontalSpacing));
        }

        private void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_text_view);
        }

        private void InitEmptyView()
        {
            // The empty-state views are looked up here so that DoBind can drive their visibility
            // and texts.
            emptyView = View.FindViewById<ConstraintLayout>(Resource.Id.empty_state_container);
            emptyViewTitleTextView = View.FindViewById<TextView>(Resource.Id.empty_view_title);
            emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.empty_view_description);
        }
    }
}
