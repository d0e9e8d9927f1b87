/*
 * Edits an appointment's type, contact name and phone, loaded by the Guid in Param. On load it
 * fetches the appointment and the list of types, fills the dropdown and prefills the fields. Every
 * field change and dropdown selection change re-queries Save's CanExecute, which is true only
 * while the values differ from the loaded appointment. Going back with differences asks for
 * confirmation; saving and a failed load call base.GoBack directly and skip that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Mobile.Core.Mvvm.Common;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Appointment
{
    public class EditAppointmentViewModel : SMBasePageViewModel, IPageParameter<Guid>
    {
        public const int MaxPhoneTextFieldLength = 25;
        private readonly IAppointmentManager AppointmentManager;
        private readonly IDialog Dialog;
        private string contactName;
        private string phone;

        /// <summary>
        /// Kept in the same order as the dropdown options, so a dropdown index maps directly to an
        /// entry here.
        /// </summary>
        private List<AppType> AppointmentTypes;
        /// <summary>
        /// Snapshot the current field values are compared against; null before loading and after a
        /// failed load.
        /// </summary>
        private Entities.Appointment CurrentAppointment;

        [Inject] public IToast Toast { get; set; }
        [Inject] public ILogger Logger { get; set; }

        public IAsyncRelayCommand SaveCommand { get; }
        public Guid Param { get; set; }

        public string Title => AppStrings.EditAppointment;
        public string SaveTitle => AppStrings.SaveTitle;
        public string TypeTitle => AppStrings.Type;
        public string ContactNameTitle => AppStrings.ContactName;
        public string PhoneTitle => AppStrings.Phone;

        public DropdownItemsCollection TypesDropdown { get; }

        public string ContactName
        {
            get => contactName;
            set
            {
                if (SetProperty(ref contactName, value))
                {
                    UpdateSaveButtonState();
                }
            }
        }

        public string Phone
        {
            get => phone;
            set
            {
                if (SetProperty(ref phone, value))
                {
                    UpdateSaveButtonState();
                }
            }
        }

        public EditAppointmentViewModel(
            IAppointmentManager appointmentManager,
            IDialog dialog)
        {
            AppointmentManager = appointmentManager;
            Dialog = dialog;
            SaveCommand = new AsyncRelayCommand(SaveNoteAsync, CheckIfHasUnsavedChanges);
            TypesDropdown = new DropdownItemsCollection();

            // Changing the type selection re-evaluates Save, just as the two text setters do.
            TypesDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
        }

        private void UpdateSaveButtonState()
        {
            SaveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Returns false while CurrentAppointment is null, so Save stays disabled and GoBack leaves
        /// without asking. The type is compared by its display text with ActivityDesc, not by its
        /// code.
        /// </summary>
        private bool CheckIfHasUnsavedChanges()
        {
            var hasChanges = false;

            if (CurrentAppointment is not null)
            {
                hasChanges = ContactName != CurrentAppointment.Contact ||
                             Phone != CurrentAppointment.Phone ||
                             TypesDropdown.SelectedOption != CurrentAppointment.ActivityDesc;
            }

            return hasChanges;
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadDataCommand.ExecuteAsync(null);
        }

        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);

            CurrentAppointment = await AppointmentManager.GetAppointmentDetailItemViewModelAsync(Param);

            if (CurrentAppointment != null)
            {
                // The options are put into the dropdown before PrefillFields, so the selected
                // index refers to entries already loaded. Prefilled names equal the loaded ones,
                // so Save starts disabled.
                var appointmentTypeList = await AppointmentManager.GetTypesAsync();
                AppointmentTypes = appointmentTypeList.ToList();
                var typesOptions = AppointmentTypes.Select(a => a.Desc).ToArray();
                TypesDropdown.ReplaceWith(typesOptions);

                PrefillFields(typesOptions);

                base.OnPropertyChanged(nameof(LoadDataAsync));
            }
            else
            {
                // A missing appointment is logged, shown as a toast and closes the page, bypassing
                // the unsaved-changes prompt.
                Logger.Info($"EditAppointmentViewModel Appointment with id=[{Param}] is null");
                Toast.ShowToast(AppStrings.SomethingWrong);
                base.GoBack();
            }
        }

        protected override void GoBack()
        {
            if (CheckIfHasUnsavedChanges())
            {
                // Leave closes the page through the base implementation; Cancel only dismisses the
                // dialog and keeps the page open.
                Dialog.WithDestructiveAction(
                    AppStrings.UnsavedChanges,
                    AppStrings.LeaveMessage, () =>
                    {
                        base.GoBack();
                        return Task.CompletedTask;
                    }, () =>
                    {
                        return Task.CompletedTask;
                    }, AppStrings.Leave, AppStrings.CancelButtonTitle);
            }
            else
            {
                base.GoBack();
            }
        }

        private void PrefillFields(string[] typesOptions)
        {
            // Matches by type code. FindIndex returns -1 when no type has the appointment's code.
            var selectedIndex = AppointmentTypes.FindIndex(a => a.Code == CurrentAppointment.ActivityCode);
            TypesDropdown.TryInitWithSelectedIndex(typesOptions, selectedIndex);
            ContactName = CurrentAppointment.Contact;
            Phone = CurrentAppointment.Phone;
        }

        private async Task SaveNoteAsync()
        {
            // A selection of -1 sends an empty type code; for example, index 2 sends
            // AppointmentTypes[2].Code.
            var selectedIndex = TypesDropdown.CurrentSelection;
            var typeCode = string.Empty;

            if (selectedIndex != -1)
            {
                typeCode = AppointmentTypes[selectedIndex].Code;
            }

            await AppointmentManager.UpdateAppointmentAsync(Param, typeCode, ContactName, Phone);
            // Closes through the base implementation because the fields still differ from
            // CurrentAppointment, and the override would otherwise ask about unsaved changes.
            base.GoBack();
        }
    }
}
