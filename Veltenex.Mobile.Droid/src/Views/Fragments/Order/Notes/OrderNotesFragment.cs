/*
 * Lists an order's notes as a child screen. InitView finds the recycler view and the floating
 * action button and builds the adapter over the view model's ItemsCollection. DoBind connects item
 * tap, item long press and the button to the view model's selection, remove-note and create-note
 * commands. When the view model is created, the index of the ListNote action is stored as the
 * current action. Navigation goes to the base class first, and only the create-note dialog route,
 * if the base has not handled it, is opened here as an overlay fragment.
 */
using System.Linq;
using Android.Views;
using Google.Android.Material.Button;
using Google.Android.Material.FloatingActionButton;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Notes;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Notes
{
    /// <summary>
    /// Defines the <see cref="OrderNotesFragment" />
    /// </summary>
    public class OrderNotesFragment : SMBaseChildFragment<OrderNotesViewModel>
    {
        private MaterialButton createNewNoteButton;
        private RecyclerView notesRecyclerView;
        /// <summary>
        /// InitNotesRecyclerView creates this adapter and DoBind binds it, so InitView has to run
        /// before binding.
        /// </summary>
        private OrderNotesItemsAdapter adapter;
        private FloatingActionButton actionButton;

        /// <summary>
        /// Gets the ResourceLayoutId
        /// </summary>
        protected override int ResourceLayoutId => Resource.Layout.fragment_order_notes;

        /// <summary>
        /// Base handling runs first. If the base has already dealt with the route, this method
        /// returns without opening anything else.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);
            if (IsNavigationRouteAlreadyHandled(navigationRoute)) return;

            switch (navigationRoute)
            {
                case NavigationRoutes.CreateNoteDialog:
                    // The note editor is added on top of the current content in the activity-level
                    // dialog layer instead of replacing it. Its named back-stack entry lets back
                    // navigation remove it. Commit schedules the transaction and does not run it
                    // at once.
                    var createNoteFragment = new CreateOrEditOrderNoteFragment();
                    createNoteFragment.AddNavigationParam(navigationParam);
                    Activity.SupportFragmentManager
                        .BeginTransaction()
                        .Add(Resource.Id.dialogLayer, createNoteFragment)
                        .AddToBackStack(nameof(CreateOrEditOrderNoteFragment))
                        .Commit();
                    break;
            }
        }

        /// <summary>
        /// The ViewModelCreated
        /// </summary>
        protected override void ViewModelCreated()
        {
            // Only the position in ActionsCollection is kept. If no action has the ListNote type,
            // FirstOrDefault returns the default value, and that value is what IndexOf looks up.
            base.ViewModelCreated();
            // Establecer el índice de la acción de tipo ListNote
            CurrentActionIndex = ViewModel.ActionsCollection.IndexOf(
                ViewModel.ActionsCollection.FirstOrDefault(action => action.OrderActionType == OrderActionType.ListNote));
        }

        /// <summary>
        /// The DoBind
        /// </summary>
        /// <param name="bindingSet">The bindingSet<see cref="global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet{global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment{OrderNotesViewModel}, OrderNotesViewModel}"/></param>
        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<OrderNotesViewModel>, OrderNotesViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
            // A long press on a note triggers RemoveNoteCommand, while a plain tap goes to
            // ItemSelectedCommand.
            bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.RemoveNoteCommand);
            bindingSet.Bind(actionButton).For(v => v.BindClick()).To(vm => vm.CreateNoteCommand);
        }

        /// <summary>
        /// The InitView
        /// </summary>
        protected override void InitView()
        {
            // The recycler view is built before the button lookup. Both rely on the layout already
            // inflated into View, and the adapter reads ViewModel.ItemsCollection, so the view
            // model must exist by now.
            base.InitView();
            InitNotesRecyclerView();
            InitActionFabButton();
        }

        #region Private Methods

        private void InitActionFabButton()
        {
            actionButton = View.FindViewById<FloatingActionButton>(Resource.Id.button);
        }

        /// <summary>
        /// The InitNotesRecyclerView
        /// </summary>
        private void InitNotesRecyclerView()
        {
            notesRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.notesRecyclerView);
            // Notes are shown as a single vertical list, with the hosting activity as context.
            notesRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            adapter = new OrderNotesItemsAdapter(ViewModel.ItemsCollection);
            notesRecyclerView.SetAdapter(adapter);
            // Both dimensions are float pixel values, truncated to int before they are passed to
            // the spacing decoration.
            var bottomMargin = (int)Resources.GetDimension(Resource.Dimension.scanner_actions_list_default_bottom_space);
            var horizontalMargin = (int)Resources.GetDimension(Resource.Dimension.scanner_actions_list_default_bottom_space);
            notesRecyclerView.AddItemDecoration(
                new SpacesItemDecoration(horizontalMargin, bottomMargin));
        }

        #endregion Private Methods
    }
}
