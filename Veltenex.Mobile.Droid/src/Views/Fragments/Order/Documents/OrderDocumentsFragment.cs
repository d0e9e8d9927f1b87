/*
 * Shows an order's documents in a vertical list, with a floating action menu for adding a photo, a
 * video or a file. InitView finds the views, builds the adapter over the view model's
 * ItemsCollection and starts with the menu closed. DoBind then links the adapter, the empty-state
 * text and the menu buttons to view model properties and commands, so it needs the fields that
 * InitView assigns. The main button, the three child buttons and the blocking overlay all share
 * one click handler. That handler opens or closes the menu after a short delay, and
 * isFabButtonExpanded records which state it is in.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.FloatingActionButton;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Documents
{
    public class OrderDocumentsFragment : SMBaseChildFragment<OrderDocumentsViewModel>
    {
        /// <summary>
        /// Only CollapseFabButton and ExpandFabButton write this flag. The delayed toggle reads it
        /// when it runs, not at the moment of the tap.
        /// </summary>
        private bool isFabButtonExpanded;

        private RecyclerView documentsRecyclerView;
        private OrderDocumentsItemsAdapter adapter;
        private FloatingActionButton attachmentFabButton;
        private FloatingActionButton takePhotoFabButton;
        private FloatingActionButton uploadFileFabButton;
        private FloatingActionButton takeVideoFabButton;
        private TextView takePhotoTextView;
        private TextView uploadFileTextView;
        private TextView takeVideoTextView;
        private FrameLayout blockingLayout;
        private TextView emptyViewDescriptionTextView; 

        protected override int ResourceLayoutId => Resource.Layout.fragment_order_documents;

        /// <summary>
        /// The base method always runs first. This override handles only the Edit route, and only
        /// when the route is not already handled, by opening OrderEditDocumentFragment with the
        /// same navigationParam. Any other route is ignored here.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            if (IsNavigationRouteAlreadyHandled(navigationRoute))
            {
                return;
            }

            if (navigationRoute == NavigationRoutes.Edit)
            {
                var fragment = new OrderEditDocumentFragment();
                NavigateToClosableFragment(fragment, navigationParam);
            }
        }

        protected override void ViewModelCreated()
        {
            // Assigned ahead of base.ViewModelCreated, so the value is already set while the base
            // method runs.
            ViewModel.ErrorBannerContainerIdentifier = Resource.Id.fragment_order_documents_error_banner_container;
            base.ViewModelCreated();
            
            // Marks the first action whose OrderActionType is Documents as the current action,
            // using its position in ActionsCollection.
            CurrentActionIndex = ViewModel.ActionsCollection.IndexOf(ViewModel.ActionsCollection.FirstOrDefault(action => action.OrderActionType == Core.ViewModels.Order.OrderActionType.Documents));
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderDocumentsViewModel>, OrderDocumentsViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            // OneWay: changes to ItemsCollection flow into the adapter, and the adapter never
            // writes back to the view model.
            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
            bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.LongPressCommand);

            bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.Text).To(vm => vm.EmptyViewDescription);
            // Together with the hidden binding below, this shows either the empty text or the
            // list, depending on IsEmpty.
            bindingSet.Bind(emptyViewDescriptionTextView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);

            // Hide the documentsRecyclerView whe IsEmpty is true
            bindingSet.Bind(documentsRecyclerView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);

            // FAB Menu
            bindingSet.Bind(takePhotoTextView).For(v => v.Text).To(vm => vm.TakePhotoButtonText);
            bindingSet.Bind(takeVideoTextView).For(v => v.Text).To(vm => vm.CaptureVideoButtonText);
            bindingSet.Bind(uploadFileTextView).For(v => v.Text).To(vm => vm.PickFileButtonText);

            // These buttons also have OnFabButtonClicked attached in SubscribeForLayoutEvents. A
            // tap therefore runs the command and also closes the menu.
            bindingSet.Bind(takePhotoFabButton).For(v => v.BindClick()).To(vm => vm.TakePhotoCommand);
            bindingSet.Bind(takeVideoFabButton).For(v => v.BindClick()).To(vm => vm.TakeVideoCommand);
            bindingSet.Bind(uploadFileFabButton).For(v => v.BindClick()).To(vm => vm.PickFileCommand);
        }

        protected override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();

            // A tap on blockingLayout, which is visible only while the menu is open, closes the
            // menu without running any command.
            attachmentFabButton.Click += OnFabButtonClicked;
            takePhotoFabButton.Click += OnFabButtonClicked;
            takeVideoFabButton.Click += OnFabButtonClicked;
            uploadFileFabButton.Click += OnFabButtonClicked;
            blockingLayout.Click += OnFabButtonClicked;
        }

        protected override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();

            // Each handler added in SubscribeForLayoutEvents is removed here. If one stayed
            // attached, the next subscribe would add it again, and a single tap would then post
            // two toggles that cancel out, leaving the menu unchanged.
            attachmentFabButton.Click -= OnFabButtonClicked;
            takePhotoFabButton.Click -= OnFabButtonClicked;
            takeVideoFabButton.Click -= OnFabButtonClicked;
            uploadFileFabButton.Click -= OnFabButtonClicked;
            blockingLayout.Click -= OnFabButtonClicked;
        }

        protected override void InitView()
        {
            base.InitView();

            InitRecyclerView();
            InitActionFabButton();
            // Puts the menu in a known closed state and sets the flag to false before any tap can
            // happen.
            CollapseFabButton();
        }

        private void InitActionFabButton()
        {
            takePhotoTextView = View.FindViewById<TextView>(Resource.Id.fragment_order_attachments_take_photo);
            uploadFileTextView = View.FindViewById<TextView>(Resource.Id.fragment_order_attachments_upload_file);
            takeVideoTextView = View.FindViewById<TextView>(Resource.Id.fragment_order_attachments_take_video);

            attachmentFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.fragment_order_attachment_min_plus);
            takePhotoFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.fragment_order_attachments_camera_action);
            takeVideoFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.fragment_order_attachments_video_action);
            uploadFileFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.fragment_order_attachments_upload_file_action);
            blockingLayout = View.FindViewById<FrameLayout>(Resource.Id.blocking_visor);

            // The empty-state text is looked up here as well, because DoBind needs it alongside
            // the menu views.
            emptyViewDescriptionTextView = View.FindViewById<TextView>(Resource.Id.fragment_order_documents_empty_view_description_text_view);
        }

        private void InitRecyclerView()
        {
            documentsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.fragment_order_documents);
            // A LinearLayoutManager is vertical by default, so the documents appear as a single
            // column.
            var linearLayoutManager = new LinearLayoutManager(RequireActivity());
            documentsRecyclerView.SetLayoutManager(linearLayoutManager);
            // The adapter starts with the current collection, and the OneWay binding in DoBind
            // keeps its Items up to date afterwards.
            adapter = new OrderDocumentsItemsAdapter(ViewModel.ItemsCollection);
            documentsRecyclerView.SetAdapter(adapter);
        }

        private void OnFabButtonClicked(object sender, EventArgs e)
        {
            ExpandCollapseFabButton();
        }

        private void ExpandCollapseFabButton()
        {   // Display the children buttons with a small delay.

            // The runnable is posted on the main button and runs after the delay, so the choice
            // between expanding and collapsing uses the flag's value at that later moment.
            attachmentFabButton.PostDelayed(new Java.Lang.Runnable(() =>
            {
                if (isFabButtonExpanded)
                {
                    CollapseFabButton();
                }
                else
                {
                    ExpandFabButton();
                }
            }),
            TimeSpan.FromMilliseconds(75).Milliseconds);
        }

        /// <summary>
        /// Hides the three child buttons through the FloatingActionButton Hide call, and sets their
        /// labels and the overlay to Gone straight away.
        /// </summary>
        private void CollapseFabButton()
        {
            takePhotoFabButton.Hide();
            takeVideoFabButton.Hide();
            uploadFileFabButton.Hide();

            takePhotoTextView.Visibility = ViewStates.Gone;
            takeVideoTextView.Visibility = ViewStates.Gone;
            uploadFileTextView.Visibility = ViewStates.Gone;

            blockingLayout.Visibility = ViewStates.Gone;

            isFabButtonExpanded = false;

        }

        /// <summary>
        /// Mirrors CollapseFabButton. Showing the overlay lets a tap outside the buttons close the
        /// menu again.
        /// </summary>
        private void ExpandFabButton()
        {
            takePhotoFabButton.Show();
            takeVideoFabButton.Show();
            uploadFileFabButton.Show();

            takePhotoTextView.Visibility = ViewStates.Visible;
            takeVideoTextView.Visibility = ViewStates.Visible;
            uploadFileTextView.Visibility = ViewStates.Visible;

            blockingLayout.Visibility = ViewStates.Visible;

            isFabButtonExpanded = true;
        }
    }
}
