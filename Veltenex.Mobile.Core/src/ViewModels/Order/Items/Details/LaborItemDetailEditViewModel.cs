/*
 * Edits a labor line of a work order. It loads the detail item's employee, date, start and stop
 * times, duration and billable duration, lets the user change them through an employee dropdown
 * and date and time pickers, and writes them back to the item when it is saved. Picking a start or
 * stop time recomputes both durations from the gap between them, and the billable duration
 * multiplied by the price gives the extended price. Values captured in LoadDataAsync are compared
 * with the current ones to detect unsaved changes. Saving is allowed only while both durations
 * hold a result, and times are edited in local time but stored as UTC.
 */
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Resources;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.Details
{
    public class LaborItemDetailEditViewModel : BaseOrderItemDetailEditViewModel, IPageParameter<WorkOrderItemsDetailsParameter>
    {
        /// <summary>
        /// Durations are OptionalResult values, so an empty or unparsable entry leaves no result,
        /// and CanSaveChanges then blocks saving.
        /// </summary>
        private OptionalResult<decimal> durationValue;
        private OptionalResult<decimal> billableDurationValue;
        /// <summary>
        /// Kept in the same order as the dropdown's names, because OnSavingItem turns the selected
        /// index back into an employee through this array.
        /// </summary>
        private Employee[] Employees;
        /// <summary>
        /// Snapshot values set once in LoadDataAsync and read only by CheckIfHasUnsavedChanges.
        /// </summary>
        private string InitialEmployeeName;
        private decimal InitialBillableDurationValue;
        private DateTime InitialDate;
        private TimeSpan? InitialStartTime;
        private TimeSpan? InitialStopTime;
        private decimal InitialDurationValue;

        [TinyIoC.Inject]
        public IPickerDialog PickerDialog { get; set; }

        public LaborItemDetailEditViewModel()
        {
            EmployeeDropdown = new DropdownItemsCollection();
            // Any employee change re-evaluates the save button; the handler is removed again in
            // Dispose.
            EmployeeDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

            OpenDatePickerCommand = new AsyncRelayCommand(OpenDatePicker);
            OpenStartTimePickerCommand = new AsyncRelayCommand(OpenStartTimePicker);
            OpenStopTimePickerCommand = new AsyncRelayCommand(OpenStopTimePicker);
        }

        public IAsyncRelayCommand OpenDatePickerCommand { get; }
        public IAsyncRelayCommand OpenStartTimePickerCommand { get; }
        public IAsyncRelayCommand OpenStopTimePickerCommand { get; }

        public override string Title => AppStrings.LaborItemDetailsTitle;
        public string EmployeeString => AppStrings.Employee;

        public string DateString => AppStrings.Date;

        public string StartTimeString => AppStrings.StartTime;

        public string StopTimeString => AppStrings.StopTime;

        public string DurationString => AppStrings.Duration;

        public OptionalResult<decimal> DurationValue
        {
            get => durationValue;
            set => this.SetPropertyAndUpdateSaveButton(ref durationValue, value);
        }

        public string BillableDurationString => AppStrings.BillableDuration;

        public OptionalResult<decimal> BillableDurationValue
        {
            get => billableDurationValue;
            // Besides updating the save button, every change raises an extended-price change,
            // because CalculateExtendedPrice depends on this value.
            protected set
            {
                this.SetPropertyAndUpdateSaveButton(ref billableDurationValue, value);
                OnExtendedPriceChanged(true);
            }
        }

        public string DateFormatted => Date.ToString(Constants.DateFormatShort);
        public string StartTimeFormatted => ToAmPmFormat(StartTime);
        public string StopTimeFormatted => ToAmPmFormat(StopTime);

        /// <summary>
        /// Returns a single space when no time is set. Otherwise the time is added to Date so a
        /// full DateTime can be formatted, for example 14:30 on the selected day.
        /// </summary>
        private string ToAmPmFormat(TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
                return " ";

            return Date.Date.Add(timeSpan.Value).ToString(Constants.TimeFormatAmPm);
        }

        protected TimeSpan? StartTime { get; set; }
        protected TimeSpan? StopTime { get; set; }
        protected DateTime Date { get; set; }
        public DropdownItemsCollection EmployeeDropdown { get; private set; }

        protected async override Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);

            await InitEmployees(DetailItem.EmpId);

            InitialBillableDurationValue = (decimal) DetailItem.BillableDuration;
            InitialDurationValue = (decimal) DetailItem.TotalTime;

            DurationValue = InitialDurationValue;
            // Writes the backing field directly, so the initial load skips the setter's
            // save-button update and extended-price notification.
            SetProperty<OptionalResult<decimal>>(ref billableDurationValue, InitialBillableDurationValue, nameof(BillableDurationValue));

            // Stored times are UTC and shown in local time. With no start time the date falls back
            // to today, and only the stop time's time of day is kept.
            InitialDate = DetailItem.StartDateTime?.ToLocalTime().Date ?? DateTime.Today;
            InitialStartTime = DetailItem.StartDateTime?.ToLocalTime().TimeOfDay;
            InitialStopTime = DetailItem.StopDateTime?.ToLocalTime().TimeOfDay;

            Date = InitialDate;
            StartTime = InitialStartTime;
            StopTime = InitialStopTime;

            OnPropertyChanged(nameof(DateFormatted));
            OnPropertyChanged(nameof(StartTimeFormatted));
            OnPropertyChanged(nameof(StopTimeFormatted));
        }

        protected override decimal CalculateExtendedPrice()
        {
            // Yields zero when either operand is missing; otherwise, for example, 1.5 billable
            // hours at a price of 40 gives 60.
            if (!BillableDurationValue.HasResult || !PriceValue.HasResult)
                return decimal.Zero;

            return (BillableDurationValue.Result * PriceValue.Result);
        }

        protected override void OnSavingItem(Detail itemToSave)
        {
            base.OnSavingItem(itemToSave);

            // A negative selection means no employee was chosen and stores an empty id.
            itemToSave.EmpId = EmployeeDropdown.CurrentSelection >= 0 ? Employees.ElementAt(EmployeeDropdown.CurrentSelection)?.EmpId : "";
            itemToSave.TotalTime = (double) DurationValue.Result;
            itemToSave.BillableDuration = (double) BillableDurationValue.Result;
            // The ordered quantity always mirrors the billable duration.
            itemToSave.QtyOrd = itemToSave.BillableDuration;
            // Both times are joined to the same selected Date, marked Local and converted to UTC;
            // an unset time is stored as null.
            itemToSave.StartDateTime = TryGetDateFromTimeSpan(StartTime)?.ToUniversalTime();
            itemToSave.StopDateTime = TryGetDateFromTimeSpan(StopTime)?.ToUniversalTime();

        }

        protected override Guid CurrentOrderId()
        {
            return Param.WorkOrderId;
        }

        private DateTime? TryGetDateFromTimeSpan(TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
                return null;

            // The Local kind makes the later ToUniversalTime call treat the value as local time.
            return DateTime.SpecifyKind(Date.Date.Add(timeSpan.Value), DateTimeKind.Local);
        }

        protected async Task InitEmployees(string selectedEmpId)
        {
            Employees = (await ItemsManager.GetEmployeesAsync()).ToArray();
            // A null id, or an id with no matching employee, leaves the dropdown without an
            // initial selection.
            var selectedEmp = selectedEmpId is not null ? Employees.FirstOrDefault(s => s.EmpId == selectedEmpId) : null;

            InitialEmployeeName = selectedEmp?.Name;

            // The initial selection is matched by employee name, and the same name is the baseline
            // for change detection.
            EmployeeDropdown.TryInitWithSelectedValue(Employees.Select(s => s.Name).ToArray(), InitialEmployeeName);
            OnPropertyChanged(nameof(EmployeeDropdown));
        }

        private async Task OpenDatePicker()
        {
            var result = await PickerDialog.DatePickerAsync(Date);
            if (result.TryGetValue(out DateTime dateTime))
            {
                // Only the calendar day is kept from the picker result.
                Date = dateTime.Date;

                OnPropertyChanged(nameof(DateFormatted));
                UpdateSaveButtonState();
            }
        }

        private async Task OpenStartTimePicker()
        {
            var currentStartTime = TryGetDateFromTimeSpan(StartTime);
            // The picker opens at the current start time, or at the present moment when none is
            // set.
            var result = await PickerDialog.TimePickerAsync(currentStartTime ?? DateTime.Now);

            if (result.TryGetValue(out DateTime dateTime))
            {
                // Seconds and smaller units are dropped, so computed durations come out in whole
                // minutes.
                StartTime = StripSeconds(dateTime.TimeOfDay);
                OnPropertyChanged(nameof(StartTimeFormatted));

                TryUpdateDurations(StartTime, StopTime);
                UpdateSaveButtonState();
            }
        }

        private async Task OpenStopTimePicker()
        {
            // Mirrors the start-time picker, but for the stop time.
            var currenStartTime = TryGetDateFromTimeSpan(StopTime);
            var result = await PickerDialog.TimePickerAsync(currenStartTime ?? DateTime.Now);
            if (result.TryGetValue(out DateTime dateTime))
            {
                StopTime = StripSeconds(dateTime.TimeOfDay);
                OnPropertyChanged(nameof(StopTimeFormatted));

                TryUpdateDurations(StartTime, StopTime);
                UpdateSaveButtonState();
            }
        }

        private TimeSpan StripSeconds(TimeSpan timeSpan)
        {
            return new TimeSpan(timeSpan.Hours, timeSpan.Minutes, 0);
        }

        /// <summary>
        /// Lifted subtraction gives null when either time is unset, and a stop before the start is
        /// ignored, so the previous durations stay. For example, 9:00 to 10:45 gives 1.75 hours,
        /// and the billable duration is overwritten with the same value.
        /// </summary>
        private void TryUpdateDurations(TimeSpan? startTime, TimeSpan? stopTime)
        {
            var durationTimeSpan = stopTime - startTime;
            if (!durationTimeSpan.HasValue || durationTimeSpan < TimeSpan.Zero)
                return;

            var durationValue = (decimal) durationTimeSpan.Value.TotalHours;
            DurationValue = durationValue;
            BillableDurationValue = durationValue;
        }

        protected override bool CheckIfHasUnsavedChanges()
        {
            if (base.CheckIfHasUnsavedChanges())
                return true;

            if (EmployeeDropdown.IsChangedFromInitialSelection(InitialEmployeeName))
                return true;

            // Only the day part counts, so a time component cannot register as a change.
            if (Date.Date != InitialDate)
                return true;

            if (StartTime != InitialStartTime || StopTime != InitialStopTime)
                return true;

            // A missing duration result always counts as a change.
            if (!DurationValue.HasResult || DurationValue.Result != InitialDurationValue)
                return true;

            if (!BillableDurationValue.HasResult || BillableDurationValue.Result != InitialBillableDurationValue)
                return true;

            return false;
        }

        protected override bool CanSaveChanges()
        {
            // Adds the rule that both durations must have a result to the base checks.
            return base.CanSaveChanges() && DurationValue.HasResult && BillableDurationValue.HasResult;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            // Unsubscribes only on explicit disposal, matching the subscription in the
            // constructor.
            if (isDisposing)
                EmployeeDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
        }

        /// <summary>
        /// Turns on unsaved-change tracking, which relies on CheckIfHasUnsavedChanges above.
        /// </summary>
        protected override bool ShouldTrackUnsavedChanges() => true;

    }
}
