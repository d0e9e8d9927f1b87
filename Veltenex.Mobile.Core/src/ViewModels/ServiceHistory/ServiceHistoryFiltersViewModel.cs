/*
 * Edits a service-history filter on its own page: it loads the lookup lists, seeds the selected
 * values from Param.Filters, and lets the user change each one. The order type, department, work
 * type and status choices go to a separate options page through NavigateTo with a
 * FilterOptionsParameter. The choice comes back as a FilterOptionSelectedMessage on the bus,
 * holding an index into the same list that built that page. Dates are picked through PickerDialog
 * in place. Apply is enabled only while the edited values differ from Param.Filters, and applying
 * publishes a HistoryFilterChangedMessage.
 */
using Mobile.Core.Mvvm.Common;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions;
using System.Threading;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory;

public class ServiceHistoryFiltersViewModel : SMBasePageViewModel, IPageParameter<ServiceHistoryFiltersParameter>
{
    [Inject]
    public IPickerDialog PickerDialog { get; set; }

    [Inject]
    public ILookUpManager LookUpManager { get; set; }

    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    // Lists
    private List<string> OrderTypes;
    /// <summary>
    /// The order of each list matters: FilterOptionSelected indexes straight into it with the
    /// position the options page sends back, so a list that changes between opening the page and
    /// getting the message can yield a different item.
    /// </summary>
    private List<Department> Departments;
    private List<WorkType> WorkTypes;
    private List<OrdSts> Statuses;

    // Values
    private string OrderTypeValue;
    private Department DepartmentValue;
    private WorkType WorkTypeValue;
    private OrdSts StatusValue;
    /// <summary>
    /// None means the bound is unset; DateFrom and DateTo then show their placeholder text instead
    /// of a date.
    /// </summary>
    private OptionalResult<DateTime> DateFromValue;
    private OptionalResult<DateTime> DateToValue;
    private bool AssignedToMeValue;
    private bool ServicingSameSystemsValue;
    private bool ServicingSameContractsValue;

    public ServiceHistoryFiltersParameter Param { get; set; }

    public string Title => AppStrings.ServiceHistoryFilters;
    public string OrderTypeTitle => AppStrings.OrderType;

    public bool HasOrderType => !string.IsNullOrEmpty(OrderTypeValue);
    /// <summary>
    /// Maps the stored code to display text; a null or unknown code gives an empty string.
    /// </summary>
    public string OrderType => GetOrderType();

    public IRelayCommand SelectOrderTypeCommand { get; }
    public string DepartmentTitle => AppStrings.Department;

    public bool HasDepartment => DepartmentValue != null;
    public string Department => ValueOrDefault(DepartmentValue?.Desc);

    public IRelayCommand SelectDepartmentCommand { get; }
    public string WorkTypeTitle => AppStrings.WorkType;

    public bool HasWorkType => WorkTypeValue != null;
    public string WorkType => ValueOrDefault(WorkTypeValue?.Desc);

    public IRelayCommand SelectWorkTypeCommand { get; }
    public string StatusTitle => AppStrings.Status;

    public bool HasStatus => StatusValue != null;
    public string Status => ValueOrDefault(StatusValue?.Status);

    public IRelayCommand SelectStatusCommand { get; }
    public string DateRangeTitle => AppStrings.DateRange;

    public string DateFromTitle => AppStrings.From;
    public string DateFrom => GetDate(DateFromValue, AppStrings.ServiceHistoryFromDatePlaceholder);

    public IRelayCommand PickFromDateCommand { get; }
    public string DateToTitle => AppStrings.To;
    public string DateTo => GetDate(DateToValue, AppStrings.Today);
    public IRelayCommand PickToDateCommand { get; }

    public string AssignedToMeOnlyTitle => AppStrings.AssignedToMeOnly;
    public bool AssignedToMe => AssignedToMeValue;
    public IRelayCommand ToggleAssignedToMeCommand { get; }

    public string ServicingSameSystemsTitle => AppStrings.ServicingTheSameSystemsOnly;
    public bool ServicingSameSystems => ServicingSameSystemsValue;
    public IRelayCommand ToggleServicingSameSystemsCommand { get; }

    public string ServicingSameContractTitle => AppStrings.ServicingTheSameContractOnly;
    public bool ServicingSameContracts => ServicingSameContractsValue;
    public IRelayCommand ToggleServicingContractsCommand { get; }

    public string ClearAllTitle => AppStrings.ClearAll;
    public IRelayCommand ClearAllCommand { get; }

    public string ApplyFiltersTitle => AppStrings.ApplyFilters;
    public IRelayCommand ApplyFiltersCommand { get; }

    public ServiceHistoryFiltersViewModel() : base()
    {
        // Selections from the options page arrive here by message rather than as a navigation
        // result, so this subscription is what feeds them back into this page.
        BusManager.Subscribe<FilterOptionSelectedMessage>(this, FilterOptionSelected);

        SelectOrderTypeCommand = new RelayCommand(SelectOrderType);
        SelectDepartmentCommand = new RelayCommand(SelectDepartment);
        SelectWorkTypeCommand = new RelayCommand(SelectWorkType);
        SelectStatusCommand = new RelayCommand(SelectStatus);
        PickFromDateCommand = new AsyncRelayCommand(PickDateFrom);
        PickToDateCommand = new AsyncRelayCommand(PickDateTo);
        ToggleAssignedToMeCommand = new RelayCommand(ToggleAssignedToMe);
        ToggleServicingSameSystemsCommand = new RelayCommand(ToggleServicingSameSystems);
        ToggleServicingContractsCommand = new RelayCommand(ToggleServicingSameContracts);
        // CanApplyFilters is checked again each time a filter value changes, because every setter
        // path calls ApplyFiltersCommand.NotifyCanExecuteChanged.
        ApplyFiltersCommand = new RelayCommand(ApplyFilters, CanApplyFilters);
        ClearAllCommand = new RelayCommand(ClearAll);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        // The codes sit in the same order as the display list built in SelectOrderType (Quote,
        // then Order), so index 0 maps to "QUO" and 1 to "SVC"; reordering one without the other
        // swaps the meaning.
        OrderTypes = new List<string>() { "QUO", "SVC" };
        Departments = await LookUpManager.GetDepartmentsAsync();
        WorkTypes = await LookUpManager.GetWorkTypesAsync();
        List<OrdSts> mergedStatuses = await WorkOrderManager.GetMergedStatusesAsync();
        // Only statuses passing IsServiceHistoryFilterStatus are offered and matched, so a stored
        // StatusId outside this set resolves to no status.
        Statuses = mergedStatuses.Where(s => s.IsServiceHistoryFilterStatus()).ToList();

        InitializeFilters();
    }

    protected override void GoBack()
    {
        Dispose();
        base.GoBack();
    }

    private void InitializeFilters()
    {
        // A null Filters is treated as an empty filter, so every value starts unset.
        ServiceHistoryFilter filter = Param.Filters ?? new ServiceHistoryFilter();

        OrderTypeValue = filter.DocType;
        // Ids are compared as strings because the filter stores them as strings; no match, or a
        // null list, leaves the value null, shown as "all".
        DepartmentValue = Departments?.Find(d => d.Id.ToString() == filter.DeptId);
        WorkTypeValue = WorkTypes?.Find(d => d.Id.ToString() == filter.WorkTypeId);
        StatusValue = Statuses?.Find(d => d.Id.ToString() == filter.StatusId);
        // Maps the nullable dates onto OptionalResult, keeping null as None.
        DateFromValue = filter.FromDate != null ? (OptionalResult<DateTime>)filter.FromDate.Value : OptionalResult<DateTime>.None;
        DateToValue = filter.ToDate != null ? (OptionalResult<DateTime>)filter.ToDate.Value : OptionalResult<DateTime>.None;
        AssignedToMeValue = filter.SameEmployee;
        ServicingSameSystemsValue = filter.SameSystems;
        ServicingSameContractsValue = filter.SameContract;

        // Raises change notifications for every property at once, since all values were replaced
        // together.
        OnAllFilterPropertiesChanged();
    }

    // Helpers
    private string GetOrderType()
    {
        if (OrderTypeValue == "QUO")
            return AppStrings.Quote;
        else if (OrderTypeValue == "SVC")
            return AppStrings.Order;
        else
            return string.Empty;
    }

    private string ValueOrDefault(string value)
    {
        return value ?? string.Empty;
    }

    /// <summary>
    /// Matches by Id, not by reference, so an equal item from a reloaded list is still found;
    /// returns -1 for a null value or no match.
    /// </summary>
    private int GetSelectedIndex<T>(List<T> lookupList, T value) where T : LookUp
    {
        if (value == null)
            return -1;

        return lookupList.FindIndex(l => l.Id == value.Id);
    }

    private void OnFilterPropertiesChanged(string viewProperty, string controlProperty)
    {
        OnPropertyChanged(viewProperty);
        OnPropertyChanged(controlProperty);
        // Each single change also refreshes whether Apply is enabled.
        ApplyFiltersCommand.NotifyCanExecuteChanged();
    }

    private void OnAllFilterPropertiesChanged()
    {
        OnFilterPropertiesChanged(nameof(OrderType), nameof(HasOrderType));
        OnFilterPropertiesChanged(nameof(Department), nameof(HasDepartment));
        OnFilterPropertiesChanged(nameof(WorkType), nameof(HasWorkType));
        OnFilterPropertiesChanged(nameof(Status), nameof(HasStatus));

        OnPropertyChanged(nameof(DateFrom));
        OnPropertyChanged(nameof(DateTo));
        OnPropertyChanged(nameof(AssignedToMe));
        OnPropertyChanged(nameof(ServicingSameSystems));
        OnPropertyChanged(nameof(ServicingSameContracts));

        ApplyFiltersCommand.NotifyCanExecuteChanged();
    }

    private void FilterOptionSelected(FilterOptionSelectedMessage message)
    {
        // A result without a value means the "all" row was picked, which clears that filter to
        // null.
        bool hasResult = message.Result.TryGetValue(out int selectedIndex);

        switch (message.FilterType)
        {
            case FilterType.OrderType:
                // The index is used directly on the matching list, so it must come from a page
                // built from that same list.
                OrderTypeValue = hasResult ? OrderTypes[selectedIndex] : null;
                OnFilterPropertiesChanged(nameof(OrderType), nameof(HasOrderType));
                break;
            case FilterType.Department:
                DepartmentValue = hasResult ? Departments[selectedIndex] : null;
                OnFilterPropertiesChanged(nameof(Department), nameof(HasDepartment));
                break;
            case FilterType.WorkType:
                WorkTypeValue = hasResult ? WorkTypes[selectedIndex] : null;
                OnFilterPropertiesChanged(nameof(WorkType), nameof(HasWorkType));
                break;
            case FilterType.Status:
                StatusValue = hasResult ? Statuses[selectedIndex] : null;
                OnFilterPropertiesChanged(nameof(Status), nameof(HasStatus));
                break;
        }
    }

    // Actions
    private void SelectOrderType()
    {
        // A null or unknown OrderTypeValue gives -1, so nothing is preselected.
        int selectedIndex = OrderTypes.FindIndex(v => v == OrderTypeValue);
        var masterOrderTypes = new List<string> { AppStrings.Quote, AppStrings.Order };
        var parameter = new FilterOptionsParameter(FilterType.OrderType, AppStrings.FilterByOrderTypeTitle, AppStrings.AllOrderTypes, masterOrderTypes, selectedIndex);
        NavigateTo(parameter, NavigationRoutes.ServiceHistoryFilterOptions);
    }

    private void SelectDepartment()
    {
        IEnumerable<string> departments = Departments.Select(d => d.Desc);
        int selectedIndex = GetSelectedIndex(Departments, DepartmentValue);
        var parameter = new FilterOptionsParameter(FilterType.Department, AppStrings.FilterByDepartmentTitle, AppStrings.AllDepartments, departments, selectedIndex);
        NavigateTo(parameter, NavigationRoutes.ServiceHistoryFilterOptions);
    }

    private void SelectWorkType()
    {
        IEnumerable<string> workTypes = WorkTypes.Select(d => d.Desc);
        int selectedIndex = GetSelectedIndex(WorkTypes, WorkTypeValue);
        var parameter = new FilterOptionsParameter(FilterType.WorkType, AppStrings.FilterByWorkTypeTitle, AppStrings.AllWorkTypes, workTypes, selectedIndex);
        NavigateTo(parameter, NavigationRoutes.ServiceHistoryFilterOptions);
    }

    private void SelectStatus()
    {
        IEnumerable<string> statuses = Statuses.Select(d => d.Status);
        var selectedStatus = StatusValue?.Status;
        // Status is matched by its Status text rather than by Id; if two statuses share a text,
        // the first one is preselected.
        int selectedIndex = Statuses.FindIndex(s => s.Status == selectedStatus);
        var parameter = new FilterOptionsParameter(FilterType.Status, AppStrings.FilterByStatusTitle, AppStrings.AllStatuses, statuses, selectedIndex);
        NavigateTo(parameter, NavigationRoutes.ServiceHistoryFilterOptions);
    }

    /// <summary>
    /// Returns input limited to [min, max]; for example 10 March with max 5 March gives 5 March.
    /// </summary>
    private DateTime GetClampedDateTime(DateTime input, DateTime min, DateTime max)
    {
        if (input < min)
            return min;
        else if (input > max)
            return max;
        else
            return input;
    }

    private async Task PickDateFrom()
    {
        DateTime minDate = DateTime.MinValue;
        // The From date can't go past the current To date, or past now when To is unset.
        DateTime maxDate = DateToValue.TryGetValue(out DateTime dateTo) ? dateTo : DateTime.Now;
        DateTime inputDate = DateFromValue.TryGetValue(out DateTime dateFrom) ? dateFrom : DateTime.Now;
        // The starting date is clamped so the picker never opens outside its own allowed range.
        inputDate = GetClampedDateTime(inputDate, minDate, maxDate);
        OptionalResult<DateTime> toDate = await PickerDialog.DatePickerAsync(inputDate, minDate, maxDate);

        if (toDate.TryGetValue(out DateTime selectedDate))
        {
            // From is stored as local midnight, while To is stored at 23:59:59, so picking 3 March
            // for both covers 3 March 00:00:00 to 23:59:59 inclusive.
            DateTime value = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, 0, 0, 0);
            DateFromValue = DateTime.SpecifyKind(value, DateTimeKind.Local);
            OnPropertyChanged(nameof(DateFrom));
            ApplyFiltersCommand.NotifyCanExecuteChanged();
        }
    }

    private async Task PickDateTo()
    {
        DateTime minDate = DateTime.MinValue;
        // To is only capped at now and may be picked earlier than From; that case is handled after
        // the pick.
        DateTime maxDate = DateTime.Now;
        DateTime dateToValue = DateToValue.TryGetValue(out DateTime dateTo) ? dateTo : DateTime.Now;
        DateTime inputDate = GetClampedDateTime(dateToValue, minDate, maxDate);
        OptionalResult<DateTime> toDate = await PickerDialog.DatePickerAsync(inputDate, minDate, maxDate);

        if (toDate.TryGetValue(out DateTime selectedDate))
        {
            DateTime value = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, 23, 59, 59);
            DateToValue = DateTime.SpecifyKind(value, DateTimeKind.Local);
            OnPropertyChanged(nameof(DateTo));

            // Let's check date from
            if (DateFromValue.TryGetValue(out DateTime dateFrom) && selectedDate < dateFrom)
            {
                // Pulls From back to keep the range ordered: with From at 10 March and To picked
                // as 5 March, From becomes 5 March 00:00.
                DateFromValue = DateTime.SpecifyKind(new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, 0, 0, 0), DateTimeKind.Local);
                OnPropertyChanged(nameof(DateFrom));
            }

            ApplyFiltersCommand.NotifyCanExecuteChanged();
        }
    }

    private void ToggleAssignedToMe()
    {
        AssignedToMeValue = !AssignedToMeValue;
        OnPropertyChanged(nameof(AssignedToMe));
        ApplyFiltersCommand.NotifyCanExecuteChanged();
    }

    private void ToggleServicingSameSystems()
    {
        ServicingSameSystemsValue = !ServicingSameSystemsValue;
        OnPropertyChanged(nameof(ServicingSameSystems));
        ApplyFiltersCommand.NotifyCanExecuteChanged();
    }

    private void ToggleServicingSameContracts()
    {
        ServicingSameContractsValue = !ServicingSameContractsValue;
        OnPropertyChanged(nameof(ServicingSameContracts));
        ApplyFiltersCommand.NotifyCanExecuteChanged();
    }

    private async void ApplyFilters()
    {
        // Built with the same mapping as in CanApplyFilters; unset dates and null selections
        // become null fields.
        var filter = new ServiceHistoryFilter()
        {
            DocType = OrderTypeValue,
            DeptId = DepartmentValue?.Id.ToString(),
            WorkTypeId = WorkTypeValue?.Id.ToString(),
            StatusId = StatusValue?.Id.ToString(),
            FromDate = DateFromValue.TryGetValue(out DateTime fromDate) ? fromDate : null,
            ToDate = DateToValue.TryGetValue(out DateTime toDate) ? toDate : null,
            SameEmployee = AssignedToMe,
            SameSystems = ServicingSameSystems,
            SameContract = ServicingSameContracts,
        };
        // OrderId is sent only when one of the three "same" toggles is on, taken from
        // Param.OrderId; otherwise it stays null.
        filter.OrderId = AssignedToMe || ServicingSameSystems || ServicingSameContracts ? Param.OrderId.ToString() : null;
        // Navigation back starts before the 200 ms pause and the publish, so subscribers receive
        // the filter after this page has begun closing.
        GoBack();
        await Task.Delay(200);
        BusManager.Publish(new HistoryFilterChangedMessage(this, filter));
    }

    /// <summary>
    /// Builds the candidate filter and compares it field by field with the current one; OrderId is
    /// left out of the comparison. With Filters null and nothing selected, every field matches the
    /// defaults and Apply stays disabled.
    /// </summary>
    private bool CanApplyFilters()
    {
        var currentFilter = Param.Filters ?? new ServiceHistoryFilter();
        var newFilter = new ServiceHistoryFilter()
        {
            DocType = OrderTypeValue,
            DeptId = DepartmentValue?.Id.ToString(),
            WorkTypeId = WorkTypeValue?.Id.ToString(),
            StatusId = StatusValue?.Id.ToString(),
            FromDate = DateFromValue.TryGetValue(out DateTime fromDate) ? fromDate : null,
            ToDate = DateToValue.TryGetValue(out DateTime toDate) ? toDate : null,
            SameEmployee = AssignedToMe,
            SameSystems = ServicingSameSystems,
            SameContract = ServicingSameContracts,
        };
        bool hasBaseFilterChanged = newFilter.DocType != currentFilter.DocType ||
                                    newFilter.DeptId != currentFilter.DeptId ||
                                    newFilter.WorkTypeId != currentFilter.WorkTypeId ||
                                    newFilter.StatusId != currentFilter.StatusId ||
                                    newFilter.FromDate != currentFilter.FromDate ||
                                    newFilter.ToDate != currentFilter.ToDate;

        bool hasContractFilterChanged = newFilter.SameSystems != currentFilter.SameSystems ||
                                       newFilter.SameContract != currentFilter.SameContract ||
                                       newFilter.SameEmployee != currentFilter.SameEmployee;
        return hasBaseFilterChanged || hasContractFilterChanged;
    }

    private void ClearAll()
    {
        // Replacing Param.Filters with an empty filter resets the baseline that CanApplyFilters
        // compares against, so Apply is disabled afterwards. Unlike ApplyFilters, this stays on
        // the page and publishes a null filter.
        Param.Filters = new ServiceHistoryFilter();
        InitializeFilters();
        HistoryFilterChangedMessage message = new HistoryFilterChangedMessage(this, null);
        BusManager.Publish(message);
    }

    private string GetDate(OptionalResult<DateTime> date, string placeholder)
    {
        // Unset dates show the given placeholder; set ones use Constants.ServiceHistoryDateFormat.
        return date.TryGetValue(out DateTime value) ? value.ToString(Constants.ServiceHistoryDateFormat) : placeholder;
    }
}
