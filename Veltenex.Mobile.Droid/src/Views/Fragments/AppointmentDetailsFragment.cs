/*
 * Shows one appointment's details and keeps them in step with AppointmentDetailsViewModel.
 * InitView finds the views and builds both list adapters from the view model's collections, and
 * DoBind then binds those fields to view-model properties and commands, so lookup must come before
 * binding. Completion state is bound both ways through IsAppointmentCompleted, and HasStatus is
 * bound one way; each setter restyles the status buttons. The note's "see more" link is shown only
 * when the note text, once laid out, reaches the view model's maximum line count. That check runs
 * once at setup and again after every text change.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Decorations;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

using IAsyncRelayCommandActionString = CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string>;
using System;
using AndroidX.AppCompat.Widget;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class AppointmentDetailsFragment : SMBaseBaseFragment<AppointmentDetailsViewModel>
    {
        /// <summary>
        /// Backing field for IsAppointmentCompleted; it starts false, so the completed styling is
        /// applied only on a change to true.
        /// </summary>
        private bool _isAppointmentCompleted;
        private bool _hasStatus;

        /// <summary>
        /// Resolved once, when the fragment object is constructed, and used only to recolor the
        /// completed indicator button.
        /// </summary>
        private readonly Color completeTextColor = Resource.Color.king_green.GetColor();
        private readonly Color completeBgColor = Resource.Color.bg_button_colored_complete.GetColor();
        
        #region Views

        /// <summary>
        /// These view fields stay null until InitView fills them; bindings, listeners and setters
        /// that use them depend on that lookup having run.
        /// </summary>
        private TextView toolbarTitleTextView;
        private MaterialButton changeStatusButton;
        private MaterialButton indicateCompletedStatusButton;
        private ImageButton moreImageButton;

        private TextView createDateTextView;
        private TextView appointmentTitleTextView;
        private TextView addressTextView;
        private LinearLayout contactLayout;
        private TextView contactPhoneTextView;
        private TextView separatorTextView;
        private TextView contactNameTextView;

        private ConstraintLayout appointmentNoteRootLayout;
        private ConstraintLayout appointmentEmptyNoteRootLayout;
        private TextView appointmentNoteTextView;
        private TextView appointmentNoteShowMoreTextView;

        private TextView detailsEmptyNoteTextView;
        private TextView detailsTextView;

        private ImageButton addImageButton;
        private ImageButton editImageButton;
        private TextView appointmentEmptyNoteTextView;

        private TextView attendeesCountTextView;
        
        
        #endregion

        #region RecyclerViews

        private RecyclerView chipsItemsRecyclerView;
        private OrderDetailsChipItemsAdapter chipItemsAdapter;

        private RecyclerView attendeesItemsRecyclerView;
        private AttendeesAdapter attendeesAdapter;

        #endregion

        protected override int ResourceLayoutId => Resource.Layout.fragment_full_screen_appointement_details;
        protected override int ToolbarId => Resource.Id.toolbar;
        protected override bool HasOptionsMenu => false;
        protected override bool ShowTitleOnToolbar => false;

        /// <summary>
        /// Target of a two-way binding. The early return on an equal value means an unchanged value
        /// raises no change notification back through that binding.
        /// </summary>
        public bool IsAppointmentCompleted
        {
            get => _isAppointmentCompleted;
            set
            {
                if (value == _isAppointmentCompleted)
                {
                    return;
                }

                _isAppointmentCompleted = value;
                OnPropertyChanged(nameof(IsAppointmentCompleted));
                // The indicator button is bound visible only while the appointment is completed,
                // so it is restyled only on the change to true.
                if (_isAppointmentCompleted)
                {
                    indicateCompletedStatusButton.SetTextColor(completeTextColor);
                    // The background drawable may be null, so the tint is skipped then; SetTint
                    // takes the color as an ARGB int.
                    indicateCompletedStatusButton.Background?.SetTint((int)completeBgColor);
                }
            }
        }

        /// <summary>
        /// Set one way from the view model. With no equality check, every assignment restyles the
        /// change-status button, even if the value has not changed.
        /// </summary>
        public bool HasStatus
        {
            get => _hasStatus;
            set
            {
                _hasStatus = value;
                UpdateStatusButton();
            }
        }

        /// <summary>
        /// With no back-stack entries in the parent manager, a toolbar back click does nothing
        /// here.
        /// </summary>
        protected override void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            if (ParentFragmentManager.BackStackEntryCount > 0)
            {
                ParentFragmentManager.PopBackStackImmediate();
            }
        }

        /// <summary>
        /// Runs base handling first. Only AppointmentEdit is handled here; all other routes get
        /// only the base behavior.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            switch (navigationRoute)
            {
                case NavigationRoutes.AppointmentEdit:
                    var editAppointmentFragment = new EditAppointmentFragment();
                    editAppointmentFragment.AddNavigationParam(navigationParam);
                    // Add, rather than Replace, keeps this fragment beneath the edit screen.
                    // AddToBackStack lets a back press remove the edit fragment again.
                    Activity.SupportFragmentManager.BeginTransaction()
                        .Add(Resource.Id.contentFrame, editAppointmentFragment)
                        .AddToBackStack(nameof(EditAppointmentFragment))
                        .Commit();
                    break;
            }
        }

        /// <summary>
        /// Every binding target here is a field set in InitView, and both adapters must already
        /// exist, because their Items and command are bound directly.
        /// </summary>
        protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<AppointmentDetailsViewModel>, AppointmentDetailsViewModel> bindingSet)
        {
            base.DoBind(bindingSet);
            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title);
            
            #region Toolbar and buttons

            bindingSet.Bind(changeStatusButton)
                .For(v => v.Text)
                .To(vm => vm.StatusButtonTitle);

            bindingSet.Bind(changeStatusButton)
                .For(v => v.BindClick())
                .To(vm => vm.ChangeStatusCommand);

            // changeStatusButton is hidden and indicateCompletedStatusButton is visible on the
            // same flag, so one of the two shows at a time, both with StatusButtonTitle.
            bindingSet.Bind(changeStatusButton)
                .For(v => v.BindHidden())
                .To(vm => vm.IsAppointmentCompleted);

            bindingSet.Bind(indicateCompletedStatusButton)
                .For(v => v.Text)
                .To(vm => vm.StatusButtonTitle);

            bindingSet.Bind(indicateCompletedStatusButton)
                .For(v => v.BindVisible())
                .To(vm => vm.IsAppointmentCompleted);

            // Binding the fragment itself routes the flag through the IsAppointmentCompleted
            // setter, which applies the completed colors.
            bindingSet.Bind(this)
                .For(v => v.IsAppointmentCompleted)
                .To(vm => vm.IsAppointmentCompleted)
                .TwoWay();

            // Routes HasStatus through its setter, which calls UpdateStatusButton on every update.
            bindingSet.Bind(this)
                .For(v => v.HasStatus)
                .To(vm => vm.HasStatus);
            
            bindingSet.Bind(moreImageButton)
                .For(v => v.BindClick())
                .To(vm => vm.ShowKebabMenuCommand);

            // The kebab menu button disappears once the appointment is completed, as the
            // change-status button does.
            bindingSet.Bind(moreImageButton)
                .For(v => v.BindHidden())
                .To(vm => vm.IsAppointmentCompleted);
            #endregion

            #region Order details and Contact section views
            bindingSet.Bind(createDateTextView)
                .For(v => v.Text)
                .To(vm => vm.Date);

            bindingSet.Bind(addressTextView)
                .For(v => v.Text)
                .To(vm => vm.Address);

            // The address flag goes through an inverting converter, whereas contactLayout below
            // uses the non-inverting one on a visibility flag.
            bindingSet.Bind(addressTextView)
                .For(v => v.Visibility)
                .To(vm => vm.IsAppointmentAddressEmpty)
                .WithConversion(new global::Mobile.Core.Mvvm.Droid.Bindings.Converters.BoolVisibilityGoneInvertConverter());

            bindingSet.Bind(contactPhoneTextView)
                .For(v => v.Text)
                .To(vm => vm.Phone);

            bindingSet.Bind(separatorTextView)
                .For(v => v.BindVisible())
                .To(vm => vm.IsContactSeparatorVisible);

            bindingSet.Bind(contactNameTextView)
                .For(v => v.Text)
                .To(vm => vm.ContactName);

            bindingSet.Bind(appointmentTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.AppointmentTitle);

            #endregion

            #region Empty view
            
            // Both detail text views get the same DetailsText.
            bindingSet.Bind(detailsEmptyNoteTextView)
                .For(v => v.Text)
                .To(vm => vm.DetailsText);
            
            bindingSet.Bind(detailsTextView)
                .For(v => v.Text)
                .To(vm => vm.DetailsText);
            #endregion
            
            #region AppointmentNote
            
            bindingSet.Bind(appointmentNoteTextView)
                .For(v => v.Text)
                .To(vm => vm.AppointmentNote);

            // The note layout and the empty-note layout use the same flag in opposite senses, so
            // one of them shows at a time.
            bindingSet.Bind(appointmentNoteRootLayout)
                .For(v => v.BindHidden())
                .To(vm => vm.IsAppointmentNoteEmpty);

            bindingSet.Bind(appointmentEmptyNoteRootLayout)
                .For(v => v.BindVisible())
                .To(vm => vm.IsAppointmentNoteEmpty);

            bindingSet.Bind(appointmentNoteShowMoreTextView)
                .For(v => v.Text)
                .To(vm => vm.SeeMoreText);

            bindingSet.Bind(appointmentNoteShowMoreTextView)
                .For(v => v.BindClick())
                .To(vm => vm.ShowMoreCommand);

            #endregion
            
            #region Appointment Empty Details

            bindingSet.Bind(appointmentEmptyNoteTextView)
                .For(v => v.Text)
                .To(vm => vm.AppointmentNoteEmptyText);

            // The edit and add buttons run the same command; their separate visibility flags
            // decide which one is shown.
            bindingSet.Bind(editImageButton)
                .For(v => v.BindClick())
                .To(vm => vm.EditAppointmentNoteCommand);

            bindingSet.Bind(editImageButton)
                .For(v => v.BindVisible())
                .To(vm => vm.IsEditAppointmentNoteVisible);

            bindingSet.Bind(addImageButton)
                .For(v => v.BindClick())
                .To(vm => vm.EditAppointmentNoteCommand);

            bindingSet.Bind(addImageButton)
                .For(v => v.BindVisible())
                .To(vm => vm.IsAddAppointmentNoteVisible);
            #endregion

            #region RecyclerViews

            // OneWay: the adapter takes the view model's collection and never writes back. The
            // adapter was also built with that same collection in InitChipsItemsRecyclerView.
            bindingSet.Bind(chipItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.ChipsCollection)
                .OneWay();

            // Chip selection changes made in the adapter are passed to the view model's
            // ChipSelectedCommand.
            bindingSet.Bind(chipItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.ChipSelectedCommand);

            bindingSet.Bind(attendeesCountTextView)
                .For(v => v.Text)
                .To(vm => vm.AttendeesCount);

            bindingSet.Bind(attendeesAdapter)
                .For(v => v.Items)
                .To(vm => vm.AttendeesCollection)
                .OneWay();
            
            bindingSet.Bind(contactLayout)
                .For(v => v.Visibility)
                .To(vm => vm.IsContactSectionVisible)
                .WithConversion(new global::Mobile.Core.Mvvm.Droid.Bindings.Converters.BoolVisibilityGoneConverter())
                .OneWay();
            #endregion
        }

        /// <summary>
        /// Recomputes the "see more" visibility whenever the note text changes, for example when
        /// the binding updates it. The handler is removed in UnsubscribeForLayoutEvents so the two
        /// stay paired.
        /// </summary>
        protected override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();
            appointmentNoteTextView.AfterTextChanged += AppointmentNoteTextViewOnAfterTextChanged;
        }

        protected override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();
            appointmentNoteTextView.AfterTextChanged -= AppointmentNoteTextViewOnAfterTextChanged;
        }

        /// <summary>
        /// InitRecyclerViews reads ViewModel collections, so ViewModel must be set by now.
        /// InitNoteLayoutViews is last among the calls and ends by scheduling the first "see more"
        /// check, which needs both note views found.
        /// </summary>
        protected override void InitView()
        {
            base.InitView();
            
            InitRecyclerViews();
            InitViews();
            InitToolbarContent();
            InitEmptyViews();
            InitNoteLayoutViews();
        }

        private void InitToolbarContent()
        {
            // Finds the toolbar title and the three status and menu buttons that the toolbar
            // bindings use.
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbarTitleLabel);
            changeStatusButton = View.FindViewById<MaterialButton>(Resource.Id.changeStatusButton);
            indicateCompletedStatusButton = View.FindViewById<MaterialButton>(Resource.Id.indicateCompletedStatusButton);
            moreImageButton = View.FindViewById<ImageButton>(Resource.Id.moreImageButton);
        }

        private void InitEmptyViews()
        {
            detailsEmptyNoteTextView = View.FindViewById<TextView>(Resource.Id.detailsEmptyNoteTextView);
            detailsTextView = View.FindViewById<TextView>(Resource.Id.detailsTextView);
            addImageButton = View.FindViewById<ImageButton>(Resource.Id.addImageButton);
            editImageButton = View.FindViewById<ImageButton>(Resource.Id.editImageButton);
            appointmentEmptyNoteTextView = View.FindViewById<TextView>(Resource.Id.appointmentEmptyNoteTextView);
        }

        private void InitNoteLayoutViews()
        {
            // The two note views must be found before the visibility check below posts its
            // runnable, because the runnable reads both.
            appointmentNoteRootLayout = View.FindViewById<ConstraintLayout>(Resource.Id.appointmentNoteRootLayout);
            appointmentEmptyNoteRootLayout = View.FindViewById<ConstraintLayout>(Resource.Id.appointmentEmptyNoteRootLayout);
            appointmentNoteTextView = View.FindViewById<TextView>(Resource.Id.appointmentNoteTextView);
            appointmentNoteShowMoreTextView = View.FindViewById<TextView>(Resource.Id.appointmentNoteShowMoreTextView);
            SetAppointmentNoteShowMoreTextViewVisibility();
        }

        private void InitViews()
        {
            // contactLayout holds the phone, separator and name views; its visibility is bound to
            // IsContactSectionVisible.
            contactLayout = View.FindViewById<LinearLayout>(Resource.Id.contactLayout);
            createDateTextView = View.FindViewById<TextView>(Resource.Id.createDateTextView);
            appointmentTitleTextView = View.FindViewById<TextView>(Resource.Id.appointmentTitleTextView);
            addressTextView = View.FindViewById<TextView>(Resource.Id.addressTextView);
            contactNameTextView = View.FindViewById<TextView>(Resource.Id.contactNameTextView);
            separatorTextView = View.FindViewById<TextView>(Resource.Id.separatorTextView);
            contactPhoneTextView = View.FindViewById<TextView>(Resource.Id.contactPhoneTextView);
            attendeesCountTextView = View.FindViewById<TextView>(Resource.Id.attendeesCountTextView);
        }
        
        private void InitRecyclerViews()
        {
            InitChipsItemsRecyclerView();
            InitAttendeesItemsRecyclerView();
        }

        private void InitAttendeesItemsRecyclerView()
        {
            attendeesItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.attendeesItemsRecyclerView);
            // Nested scrolling is turned off so this list does not take nested scroll events.
            // HasFixedSize tells RecyclerView that content changes do not change the list's own
            // size.
            attendeesItemsRecyclerView.NestedScrollingEnabled = false;
            attendeesItemsRecyclerView.HasFixedSize = true;
            attendeesItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            // The adapter starts with the view model's attendee collection; DoBind binds Items to
            // the same collection one way.
            attendeesAdapter = new AttendeesAdapter(ViewModel.AttendeesCollection);
            attendeesItemsRecyclerView.SetAdapter(attendeesAdapter);
            // GetDimension returns pixels as a float, and the cast truncates it. This vertical
            // list passes the spacing as the first SpacesItemDecoration argument, and the
            // horizontal chip list passes it as the second.
            var verticalSpace = (int) Resources.GetDimension(Resource.Dimension.margin_16);
            attendeesItemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(verticalSpace, 0));
        }

        private void InitChipsItemsRecyclerView()
        {
            chipsItemsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.chipsItemsRecyclerView);
            // A horizontal, non-reversed layout lays the chips out in a single scrolling row.
            chipsItemsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity(), RecyclerView.Horizontal, false));
            chipItemsAdapter = new OrderDetailsChipItemsAdapter(ViewModel.ChipsCollection);
            chipsItemsRecyclerView.SetAdapter(chipItemsAdapter);
            var horizontalSpace = (int) Resources.GetDimension(Resource.Dimension.margin_16);
            chipsItemsRecyclerView.AddItemDecoration(new SpacesItemDecoration(0, horizontalSpace));
        }

        #region Listeners

        /// <summary>
        /// Only rechecks the "see more" link; the note text itself comes from the binding.
        /// </summary>
        private void AppointmentNoteTextViewOnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            SetAppointmentNoteShowMoreTextViewVisibility();
        }

        /// <summary>
        /// LineCount is reliable only after the new text has been laid out, so the check is posted
        /// with a delay instead of run at once. TimeSpan.FromMilliseconds(150).Milliseconds gives
        /// 150, since the millisecond component equals the whole value below one second.
        /// </summary>
        private void SetAppointmentNoteShowMoreTextViewVisibility()
        {
            // The comparison uses >=. With AppointmentNoteMaxLines of 3, a note laid out to 3 or
            // more lines shows the link, and one laid out to 2 lines hides it.
            appointmentNoteTextView.PostDelayed(new global::Java.Lang.Runnable(() => { appointmentNoteShowMoreTextView.Visibility = appointmentNoteTextView.LineCount >= ViewModel.AppointmentNoteMaxLines ? ViewStates.Visible : ViewStates.Gone; }), TimeSpan.FromMilliseconds(150).Milliseconds);
        }

        #endregion

        /// <summary>
        /// Needs Activity attached and changeStatusButton found. With a status, the button is
        /// filled mid_green with no outline; without one, it has a white fill and a 2-pixel
        /// mid_green outline.
        /// </summary>
        private void UpdateStatusButton()
        {
            if (HasStatus)
            {
                changeStatusButton.BackgroundTintList = ContextCompat.GetColorStateList(Activity, Resource.Color.mid_green);
                changeStatusButton.StrokeWidth = 0;
            }
            else
            {
                changeStatusButton.BackgroundTintList = ContextCompat.GetColorStateList(Activity, Resource.Color.white);
                changeStatusButton.StrokeWidth = 2;
                // The stroke color is set only in the outlined case; the filled case clears the
                // outline by setting StrokeWidth to 0.
                changeStatusButton.SetStrokeColorResource(Resource.Color.mid_green);
            }
        }
    }
}
