/*
 * Shows one appointment's details for the Guid passed in as the page parameter. Setting Param
 * first seeds the status, note, status index and completion flag from AppointmentStatusCache,
 * which the home list fills just before it navigates here. InitializeAsync then runs
 * LoadDataCommand, which fetches the appointment, its attendees and the status list from
 * IAppointmentManager, builds the action chips and raises change notifications. Note edits and
 * status changes are written to both the manager and the cache, so the cache holds current values
 * the next time the page opens. An AppointmentUpdatedMessage for the same id reloads the page; the
 * subscription made in the constructor is removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Bus;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Appointment.Abstract;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Appointment
{
    public class AppointmentDetailsViewModel :
        BaseHeaderViewModel,
        IPageParameter<Guid>
    {
        /// <summary>
        /// Full status list from GetStatusesAsync, also pushed into the cache. It stays null until
        /// the first load finishes, so SelectableStatuses is null before then.
        /// </summary>
        private List<ApptOrdSts> Statuses;
        /// <summary>
        /// Index into SelectableStatuses, with -1 meaning nothing selected. It is handed to the
        /// radio dialog as the preselected row and is also the out target of that dialog's result.
        /// </summary>
        private int SelectedStatusIndex = -1;
        private bool _isAppointmentCompleted;
        private Guid _param;

        [Inject] public IAppointmentManager AppointmentManager { get; set; }
        [Inject] public IUserContactUtils UserContactUtils { get; set; }
        [Inject] public IToast Toast { get; set; }
        [Inject] public ITextModalSheet TextModalSheet { get; set; }
        [Inject] public AppointmentStatusCache AppointmentStatusCache { get; set; }

        public int AppointmentNoteMaxLines { get; } = 5;

        public bool IsReadOnlyAccessMode { get; private set; }

        public bool IsAppointmentCompleted
        {
            get => _isAppointmentCompleted;
            // Runs only when the value actually changes. Completion makes the page read-only and
            // hides both note buttons; otherwise exactly one of add or edit shows, depending on
            // IsAppointmentNoteEmpty. The three notifications are raised by hand because those
            // properties have plain private setters.
            set
            {
                if (SetProperty(ref _isAppointmentCompleted, value))
                {
                    IsReadOnlyAccessMode = _isAppointmentCompleted;
                    IsAddAppointmentNoteVisible = !_isAppointmentCompleted && IsAppointmentNoteEmpty;
                    IsEditAppointmentNoteVisible = !_isAppointmentCompleted && !IsAppointmentNoteEmpty;
                    OnPropertyChanged(nameof(IsEditAppointmentNoteVisible));
                    OnPropertyChanged(nameof(IsAddAppointmentNoteVisible));
                    OnPropertyChanged(nameof(IsReadOnlyAccessMode));
                }
            }
        }

        public bool IsAddAppointmentNoteVisible { get; private set; }
        public bool IsEditAppointmentNoteVisible { get; private set; }
        public List<ChipItemViewModel> ChipsCollection { get; private set; }
        public ObservableRangeCollection<AttendeeItemViewModel> AttendeesCollection { get; }

        /// <summary>
        /// Builds a new filtered list on every read, keeping the order of Statuses, so an index
        /// taken from one read matches the same entry in the next.
        /// </summary>
        public List<ApptOrdSts> SelectableStatuses =>
            Statuses?.Where(s => s.CanBeSelected()).ToList();

        public IAsyncRelayCommand<ChipItemViewModel> ChipSelectedCommand { get; }
        public IAsyncRelayCommand<string> EditAppointmentNoteCommand { get; }
        public IAsyncRelayCommand ShowMoreCommand { get; set; }

        public string AppointmentNoteEmptyText => AppStrings.AppointmentNoteEmptyPlaceholder;
        public string DetailsText => AppStrings.DetailsString;
        public string SeeMoreText => AppStrings.SeeMore;

        public string AttendeesCount { get; private set; }
        public string AppointmentTitle { get; private set; }
        public string Address { get; private set; }
        public string Date { get; private set; }
        public string ContactName { get; private set; }
        public string Phone { get; private set; }
        public string AppointmentNote { get; set; }

        public bool IsAppointmentNoteEmpty { get; private set; }
        public bool IsAppointmentAddressEmpty { get; private set; }
        public bool IsContactSectionVisible { get; private set; }
        public bool IsContactSeparatorVisible { get; private set; }

        public Guid Param
        {
            get => _param;
            // Reads cached values synchronously before any load. IsAppointmentNoteEmpty is set
            // before IsAppointmentCompleted so that the completion setter works out note button
            // visibility from the current note.
            set
            {
                _param = value;

                {
                    var appointmentId = _param;
                    Status = AppointmentStatusCache.GetStatus(appointmentId);
                    AppointmentNote = AppointmentStatusCache.GetNoteDetails(appointmentId);
                    IsAppointmentNoteEmpty = AppointmentNote.IsEmpty();
                    SelectedStatusIndex = AppointmentStatusCache.GetStatusIndex(appointmentId);
                    IsAppointmentCompleted = AppointmentStatusCache.GetIsAppointmentCompleted(appointmentId);
                    IsReadOnlyAccessMode = AppointmentStatusCache.GetIsAppointmentCompleted(appointmentId);
                }
            }
        }

        /// <summary>
        /// Creates the commands and subscribes to update messages; Dispose undoes the subscription.
        /// </summary>
        public AppointmentDetailsViewModel()
        {
            ChipSelectedCommand = new AsyncRelayCommand<ChipItemViewModel>(OnChipSelectedAsync);
            EditAppointmentNoteCommand = new AsyncRelayCommand<string>(EditAppointmentNoteAsync);
            ShowMoreCommand = new AsyncRelayCommand(ShowMore);
            AttendeesCollection = new ObservableRangeCollection<AttendeeItemViewModel>();

            BusManager.Subscribe<AppointmentUpdatedMessage>(this, OnAppointmentUpdated);
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            Title = AppStrings.Appointment;
            await LoadDataCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Fills every displayed property from the manager. On a null appointment it shows a toast,
        /// navigates back and leaves the properties untouched.
        /// </summary>
        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);

            var appointment = await AppointmentManager.GetAppointmentDetailItemViewModelAsync(Param);

            if (appointment == null)
            {
                Toast.ShowToast("Loading error");
                GoBack();
                return;
            }

            var attendees = await AppointmentManager.GetAppointmentAttendeeItemsAsync(appointment.Attendees?.ToList());
            AppointmentTitle = appointment.ActivityDesc;
            Date = appointment.GetIntervalDateAndTime();
            ContactName = appointment.Contact;
            Phone = PhoneUtils.FormatPhone(appointment.Phone, System.Threading.Thread.CurrentThread.CurrentCulture);
            // Recomputed here because the IsAppointmentCompleted setter only does so on a change:
            // a completed flag that stays false after Param is set never runs that branch.
            IsAddAppointmentNoteVisible = !IsAppointmentCompleted && IsAppointmentNoteEmpty;
            IsEditAppointmentNoteVisible = !IsAppointmentCompleted && !IsAppointmentNoteEmpty;
            IsAppointmentAddressEmpty = appointment.Address.IsNull();

            // Address is assigned only when present, so on a first load without an address it
            // stays null and no Directions chip is added.
            if (!IsAppointmentAddressEmpty)
            {
                Address = appointment.Address?.GetFullAddress();
            }

            AttendeesCollection.ReplaceWith(attendees);
            // For example, three attendees give "3 " followed by the Participants string.
            AttendeesCount = $"{AttendeesCollection.Count} {AppStrings.Participants}";

            // Rebuilt on each load. Call appears only when the formatted phone is non-empty and
            // Directions only when Address is non-empty; isMainItem is false, so neither chip
            // starts applied.
            ChipsCollection = new List<ChipItemViewModel>();

            if (!Phone.IsEmpty())
            {
                ChipsCollection.Add(new ChipItemViewModel(AppStrings.CallText, ChipActionType.Call, false));
            }

            if (!Address.IsEmpty())
            {
                ChipsCollection.Add(new ChipItemViewModel(AppStrings.DirectionsText, ChipActionType.Direction, false));
            }

            // The separator needs both phone and contact name, while the section needs only one of
            // them.
            IsContactSeparatorVisible = !Phone.IsEmpty() && !ContactName.IsEmpty();
            IsContactSectionVisible = !Phone.IsEmpty() || !ContactName.IsEmpty();
            Statuses = await AppointmentManager.GetStatusesAsync();
            AppointmentStatusCache.UpdateStatuses(Statuses);

            // Raised by hand because these properties have plain setters. IsReadOnlyAccessMode is
            // not in the list; it is raised by the IsAppointmentCompleted setter.
            OnPropertyChanged(nameof(AppointmentTitle));
            OnPropertyChanged(nameof(Date));
            OnPropertyChanged(nameof(Address));
            OnPropertyChanged(nameof(IsContactSeparatorVisible));
            OnPropertyChanged(nameof(IsContactSectionVisible));
            OnPropertyChanged(nameof(ContactName));
            OnPropertyChanged(nameof(Phone));
            OnPropertyChanged(nameof(AppointmentNote));
            OnPropertyChanged(nameof(IsAppointmentNoteEmpty));
            OnPropertyChanged(nameof(IsAddAppointmentNoteVisible));
            OnPropertyChanged(nameof(IsEditAppointmentNoteVisible));
            OnPropertyChanged(nameof(IsAppointmentAddressEmpty));
            OnPropertyChanged(nameof(ChipsCollection));
            OnPropertyChanged(nameof(AttendeesCount));
        }

        /// <summary>
        /// Call dials the formatted Phone. Direction passes only the address text, with null for
        /// the first two arguments. Any other action type does nothing.
        /// </summary>
        private async Task OnChipSelectedAsync(ChipItemViewModel chip)
        {
            switch (chip.ActionType)
            {
                case ChipActionType.Call:
                    UserContactUtils.MakeCallTo(Phone);
                    break;
                case ChipActionType.Direction:
                    await MapNavigateUtils.NavigateTo(null, null, Address);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only Edit is handled: it opens the edit route with the same appointment Guid. A
        /// dismissed sheet yields no value and nothing happens.
        /// </summary>
        protected override async Task ShowKebabMenuAsync()
        {
            var result = await ModalActionSheetService.ShowAppointmentDetailsActionSheetAsync();

            if (result.TryGetValue(out var selectedAction))
            {
                switch (selectedAction)
                {
                    case AppointmentDetailsActionType.Edit:
                        {
                            NavigateTo(Param, NavigationRoutes.AppointmentEdit);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        private async Task EditAppointmentNoteAsync(string appointmentNoteText)
        {
            // The sheet opens prefilled with the current note. Nothing changes when the sheet is
            // cancelled or the returned text equals the current note.
            var result = await ModalActionSheetService.ShowNoteEditModalTextSheetAsync(AppointmentNote);

            if (result.TryGetValue(out string newAppointmentNote))
            {
                if (AppointmentNote != newAppointmentNote)
                {
                    // Local state is updated first, then the manager is awaited, then the cache,
                    // so a later Param read gets the new note.
                    AppointmentNote = newAppointmentNote;
                    IsAppointmentNoteEmpty = string.IsNullOrEmpty(newAppointmentNote);
                    await AppointmentManager.UpdateNoteAsync(Param, newAppointmentNote);
                    AppointmentStatusCache.SetNote(Param, newAppointmentNote);

                    OnPropertyChanged(nameof(AppointmentNote));
                    OnPropertyChanged(nameof(IsAppointmentNoteEmpty));
                }
            }
        }

        protected override async Task ChangeStatusAsync()
        {
            // An empty or not yet loaded status list gives a toast instead of the dialog.
            if (!SelectableStatuses.IsEnumerableNullOrEmpty())
            {
                var statusList = SelectableStatuses.Select(x => x.Status).ToArray();
                var result = await RadioButtonDialog.ShowRadioButtonDialog(
                    title: AppStrings.ChangeStatus,
                    AppStrings.OkButtonTitle,
                    AppStrings.CancelButtonTitle,
                    SelectedStatusIndex,
                    false,
                    statusList
                    );

                // TryGetValue below writes straight into the field, so the old index is saved in
                // order to restore it when the dialog is cancelled.
                var previousIndex = SelectedStatusIndex;

                if (result.TryGetValue(out SelectedStatusIndex))
                {
                    // The picked index is valid here because statusList was built from the same
                    // filtered list in the same order.
                    var newStatus = SelectableStatuses[SelectedStatusIndex];
                    await AppointmentManager.UpdateAppointmentStatusAsync(Param, newStatus.Status);
                    // A completion status sets the page to read-only through the
                    // IsAppointmentCompleted setter, which then disables CanChangeStatus.
                    IsAppointmentCompleted = newStatus.IsOrderQuoteCompletionStatus();
                    SetNewStatus(newStatus.Status);
                }
                else
                {
                    SelectedStatusIndex = previousIndex;
                }
            }
            else
            {
                Toast.ShowToast("No options to select");
            }
        }

        protected override bool CanChangeStatus() => !IsReadOnlyAccessMode;

        /// <summary>
        /// Only messages carrying this page's appointment id trigger a reload; the command is
        /// started without awaiting it.
        /// </summary>
        private void OnAppointmentUpdated(AppointmentUpdatedMessage obj)
        {
            if (obj.Content == Param)
            {
                LoadDataCommand.Execute(null);
            }
        }

        protected void SetNewStatus(string newStatus)
        {
            // Stores the status on the page and in the cache, then takes the index back from the
            // cache so the field matches what the next Param read will return.
            Status = newStatus;
            var appointmentId = Param;
            AppointmentStatusCache.SetStatus(appointmentId, Status);
            SelectedStatusIndex = AppointmentStatusCache.GetStatusIndex(appointmentId);
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // Unsubscribes only on an explicit dispose, so no later update message reaches this
            // instance.
            if (isDisposing)
            {
                BusManager.UnsubscribeAll(this);
            }
        }
        private async Task ShowMore()
        {
            // Opens the complete note text in a modal sheet.
            await TextModalSheet.ShowTextModalSheetAsync(AppointmentNote);
        }
    }

    /// <summary>
    /// Bus message whose Content is the updated appointment's Guid, matched against Param in
    /// OnAppointmentUpdated.
    /// </summary>
    public class AppointmentUpdatedMessage : GenericTinyMessage<Guid>
    {
        public AppointmentUpdatedMessage(object sender, Guid appointmentId) : base(sender, appointmentId)
        {
        }
    }
}
