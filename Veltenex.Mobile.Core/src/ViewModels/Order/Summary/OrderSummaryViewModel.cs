/*
 * Shows the summary of one work order and handles its actions. The base class loads CurrentOrder;
 * LoadDataAsync then fetches the logged-in employee and copies the order into display strings and
 * visibility flags, and raises property changes for them. Those notifications are sent in bulk at
 * the end. Schedule add and clear, edit dialogs, calls, maps and action navigation are exposed as
 * commands. Commands that change the order reload the data afterwards. Bus subscriptions reload
 * the page when this order is updated, and forward tile taps for this order to the host through
 * ChildNavigationEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Summary;

public class OrderSummaryViewModel : BaseOrderHeaderViewModel
{
    /// <summary>
    /// Filled at the start of each load and read by the duration helpers to pick this employee's
    /// schedules.
    /// </summary>
    private Employee CurrentUser;

    [Inject] public IMobilePreferencesManager MobilePreferencesManager { get; set; }
    [Inject] public IUserContactUtils UserContactUtils { get; set; }
    [Inject] public ITextModalSheet TextModalSheet { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }
    [Inject] public IActionSheetService ActionSheetService { get; set; }
    [Inject] public ISmSessionStorage SmSessionStorage { get; set; }

    public event EventHandler<NavigationArgs> ChildNavigationEvent;

    public List<ChipItemViewModel> ChipsCollection { get; private set; }
    public IAsyncRelayCommand<ChipItemViewModel> ChipSelectedCommand { get; }
    public IRelayCommand OpenLocationInMapsCommand { get; }
    public IRelayCommand CallCommand { get; }
    public IAsyncRelayCommand OpenEditSummaryDialogCommand { get; }
    public IRelayCommand OpenHandlingNoteCommand { get; }
    public IRelayCommand OpenRequestCommand { get; }
    public IRelayCommand OpenContractInformationCommand { get; }
    public IAsyncRelayCommand<DateTime> AddScheduleDateCommand { get; }
    public IAsyncRelayCommand ClearScheduleDateCommand { get; }
    
    public string Company { get; private set; }
    public string Address { get; private set; }
    public string WorkTypeDesc { get; private set; }
    public string DeptDesc { get; private set; }
    public string DurationTime { get; private set; }
    public bool DisplayDurationTime { get; private set; }
    public string TotalAmount { get; private set; }
    public string Term { get; private set; }
    public bool HasHandlingNote { get; private set; }
    public string SpecialNote { get; private set; }
    public string ContactName { get; private set; }
    public bool ShouldDisplayContactName { get; private set; }
    public bool ShouldDisplayPrices { get; private set; }
    public string PhoneNumber { get; private set; }

    public string ScheduleTitle => AppStrings.Schedule;
    public string Schedule { get; private set; }
    public bool IsScheduleSectionVisible { get; private set; }
    public bool IsScheduleEmpty { get; private set; }

    public string RequestTitle => AppStrings.Request;
    public string Request { get; private set; }
    public bool HasRequest { get; private set; }

    public string ContractInformationTitle => AppStrings.ContractInformation;
    public string NoContractInformationTitle => AppStrings.NoContractInformationExist;
    public string NoRequestFoundTitle => AppStrings.NoRequestFound;
    public string SeeMoreButtonText => AppStrings.SeeMore;
    public string ContractInformation { get; private set; }
    public bool HasContractInformation { get; private set; }
    public bool ShouldShowContractSection { get; private set; }

    public bool IsFollowUpOrder { get; private set; }
    public string FollowUpText { get; private set; }
    public bool IsAddScheduleButtonVisible { get; private set; }
    public bool IsClearScheduleButtonVisible { get; private set; }
    public string AddScheduleButtonText => AppStrings.Add;
    
    public string ClearScheduleButtonText => AppStrings.ClearTitle;

    public override string HistoricalViewNoteText
    {
        get => AppStrings.HistoricalViewText;
    }

    /// <summary>
    /// Updates for other orders are ignored, so only a message carrying this page's order id starts
    /// a reload.
    /// </summary>
    private void OnOrderUpdated(OrderUpdatedMessage orderUpdatedMessage)
    {
        if (orderUpdatedMessage.Content == Param.OrderId)
        {
            LoadDataCommand.ExecuteAsync();
        }
    }
    
    public OrderSummaryViewModel()
    {
        ChipSelectedCommand = new AsyncRelayCommand<ChipItemViewModel>(OnChipSelectedAsync);
        OpenLocationInMapsCommand = new RelayCommand(OpenLocationInMaps);
        CallCommand = new AsyncRelayCommand(CallAsync);
        OpenEditSummaryDialogCommand = new AsyncRelayCommand(ShowSelectEditDialog);
        OpenContractInformationCommand = new RelayCommand(ShowContractInformation);
        OpenRequestCommand = new RelayCommand(ShowRequest);
        OpenHandlingNoteCommand = new RelayCommand(ShowHandlingNote);
        // Both schedule commands are disabled in read-only access mode.
        AddScheduleDateCommand = new AsyncRelayCommand<DateTime>(
            AddScheduleDate,
            canExecute: (_) => !IsReadOnlyAccessMode
        );
        ClearScheduleDateCommand = new AsyncRelayCommand(ClearScheduleDate, 
            canExecute: () => !IsReadOnlyAccessMode
        );
        ShouldDisplayPrices = SmSessionStorage.DisplayPrices;
        
        BusManager.Subscribe<OrderTileNavigationRequestedMessage>(this,OnTileNavigationRequested);
        BusManager.Subscribe<OrderUpdatedMessage>(this, OnOrderUpdated);
    }

    public override OrderActionType PageActionType => OrderActionType.None;

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        // If no order loaded, every display property keeps its previous value.
        if (CurrentOrder is null)
        {
            return;
        }

        // Must come before the duration lookup below, which filters schedules by this employee's
        // id.
        CurrentUser = await LookUpManager.GetLoggedEmployeesAsync();
        
        Title = CurrentOrder.GetOrderNo();
        Status = CurrentOrder.Status;
        Company = CurrentOrder.CompanyName;
        Address = CurrentOrder.Address?.GetFullAddress();
        WorkTypeDesc = CurrentOrder.GetWorkTypeWithFallback();
        DeptDesc = CurrentOrder.DeptDesc;

        DurationTime = GetDurationTimeAsString(CurrentOrder, MobilePreferencesManager.SelectedDateLocal);
        DisplayDurationTime = ShouldDisplayDurationTime(CurrentOrder, DurationTime);
        
        // The pattern puts the dollar sign before a minus sign on negatives. For example, 1234.5
        // becomes "$1,234.50" and -12 becomes "-$12.00".
        TotalAmount = string.Format(AppStrings.SubTotalAmountPattern, CurrentOrder.GetSubTotal().ToString("$#,##0.00;-$#,##0.00"));
        Term = await GetTermAsync(CurrentOrder.TermsId);
        IsFollowUpOrder = CurrentOrder.IsFollowUpOrder();
        
        SpecialNote = CurrentOrder.SpecialNote;
        HasHandlingNote = GetHasHandlingNote();

        ContactName = CurrentOrder.ContactName;
        // The contact line is hidden when it would only repeat the company name.
        ShouldDisplayContactName = !string.IsNullOrWhiteSpace(ContactName)
                                   && ContactName != Company;
        
        PhoneNumber = CurrentOrder.MainPhoneNumber;

        Schedule = await GetSchedulesAsStringAsync(CurrentOrder.VisibleSchedules);
        // Must be computed before GetHasSchedule, which reads IsScheduleEmpty. An empty schedule
        // list joins to an empty string and counts as empty.
        IsScheduleEmpty = string.IsNullOrEmpty(Schedule);
        IsScheduleSectionVisible = GetHasSchedule(CurrentOrder);

        Request = CurrentOrder.Request;
        HasRequest = !string.IsNullOrEmpty(Request);

        ContractInformation = CurrentOrder.ContractInfo;
        HasContractInformation = !string.IsNullOrEmpty(ContractInformation);
        
        ShouldShowContractSection = !CurrentOrder.IsCreatedQuote();

        FollowUpText = IsFollowUpOrder
            ? string.Format(AppStrings.FollowUpToPattern, CurrentOrder.RefOrder)
            : null;

        // Sets and announces the add and clear schedule buttons itself, so they are missing from
        // the notifications below.
        SetupFollowUpScheduleSection(CurrentOrder);

        ChipsCollection = [];

        // The Call chip appears only when a phone number exists; the Directions chip is always
        // added after it.
        if (!PhoneNumber.IsEmpty())
        {
            ChipsCollection.Add(new ChipItemViewModel(AppStrings.CallText, ChipActionType.Call, false));
        }

        ChipsCollection.Add(new ChipItemViewModel(AppStrings.DirectionsText, ChipActionType.Direction, false));
        
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(Company));
        OnPropertyChanged(nameof(Address));
        OnPropertyChanged(nameof(WorkTypeDesc));
        OnPropertyChanged(nameof(DeptDesc));
        OnPropertyChanged(nameof(DurationTime));
        OnPropertyChanged(nameof(DisplayDurationTime));
        OnPropertyChanged(nameof(TotalAmount));
        OnPropertyChanged(nameof(Term));

        OnPropertyChanged(nameof(ChipsCollection));

        OnPropertyChanged(nameof(ContactName));
        OnPropertyChanged(nameof(ShouldDisplayContactName));
        OnPropertyChanged(nameof(PhoneNumber));

        OnPropertyChanged(nameof(SpecialNote));
        OnPropertyChanged(nameof(HasHandlingNote));

        OnPropertyChanged(nameof(Schedule));
        OnPropertyChanged(nameof(IsScheduleEmpty));
        OnPropertyChanged(nameof(IsScheduleSectionVisible));
        
        OnPropertyChanged(nameof(Request));
        OnPropertyChanged(nameof(HasRequest));
        
        OnPropertyChanged(nameof(ContractInformation));
        OnPropertyChanged(nameof(HasContractInformation));
        OnPropertyChanged(nameof(ShouldShowContractSection));
        
        OnPropertyChanged(nameof(IsFollowUpOrder));
        OnPropertyChanged(nameof(FollowUpText));
    }

    private bool GetHasHandlingNote()
    {
        // Historical views never show the handling-note entry, even when a special note exists.
        if (IsHistorical)
        {
            return false;
        }

        return !string.IsNullOrEmpty(SpecialNote);
    }

    private bool GetHasSchedule(WorkOrder order)
    {
        // In read-only mode the section appears only with schedule text to show. A reschedulable
        // order always shows it, even when empty, so the add button has a place. Otherwise it
        // needs text.
        if (IsReadOnlyAccessMode)
        {
            return !IsScheduleEmpty;
        }

        if (order.CanReSchedule())
        {
            return true;
        }

        return !IsScheduleEmpty;
    }

    private string GetDurationTimeAsString(WorkOrder order, DateTime selectedDate)
    {
        // Takes this employee's first schedule whose start, in local time, falls on the selected
        // day. For example, with the selected day 3 March and schedules starting on 2 and 3 March,
        // the 3 March one supplies the duration. The result is null when Schedules is null or
        // nothing matches.
        return order.Schedules?.Where(s => s.EmployeeId == CurrentUser.EmpId
                                           && s.StartTime.ToLocalTime().Date == selectedDate.Date)
                             .FirstOrDefault()?.GetDuration();
    }
    
    private bool ShouldDisplayDurationTime(WorkOrder order, string durationTime)
    {
        if (string.IsNullOrEmpty(durationTime))
        {
            return false;
        }
        
        // For follow-up orders the duration shows only if this employee's first schedule, of any
        // date, starts on today's UTC date. Both sides are compared as UTC dates.
        if (order.IsFollowUpOrder())
        {
            return order.Schedules?.Where(s => s.EmployeeId == CurrentUser.EmpId)
                    .FirstOrDefault()?.StartTime.ToUniversalTime().Date == DateTime.UtcNow.Date;
        }

        return true;
    }
    
    private void SetupFollowUpScheduleSection(WorkOrder order)
    {
        // Read-only mode and orders that cannot be rescheduled show neither button. Otherwise,
        // existing schedules offer Clear and no schedules offer Add, so only one of the two is
        // ever visible. The check uses all of the order's schedules, not just the visible ones.
        if (IsReadOnlyAccessMode)
        {
            SetScheduleProperties(isAddScheduleButtonVisible: false, isClearScheduleButtonVisible: false);
            return;
        }
        
        if (!order.CanReSchedule())
        {
            SetScheduleProperties(isAddScheduleButtonVisible: false, isClearScheduleButtonVisible: false);
            return;
        }
        
        if (!order.Schedules.IsEnumerableNullOrEmpty())
        {
            SetScheduleProperties(isAddScheduleButtonVisible: false, isClearScheduleButtonVisible: true);
            return;
        }
        
        SetScheduleProperties(isAddScheduleButtonVisible: true, isClearScheduleButtonVisible: false);
    }

    private async Task ClearScheduleDate()
    {
        // After the change the page reloads, so the schedule text and the button visibility are
        // worked out again from fresh data.
        await WorkOrderManager.ClearOrderSchedulesAsync(Param.OrderId);
        
        await LoadDataCommand.ExecuteAsync();
    }

    private async Task AddScheduleDate(DateTime arg)
    {
        // The picked date is sent in UTC, then the page reloads to show the new schedule and swap
        // Add for Clear.
        await WorkOrderManager.AddOrderQuoteScheduleAsync(Param.OrderId, arg.ToUniversalTime());
        
        await LoadDataCommand.ExecuteAsync();
    }

    private void SetScheduleProperties(bool isAddScheduleButtonVisible, bool isClearScheduleButtonVisible)
    {
        IsAddScheduleButtonVisible = isAddScheduleButtonVisible;
        IsClearScheduleButtonVisible = isClearScheduleButtonVisible;
        
        OnPropertyChanged(nameof(IsAddScheduleButtonVisible));
        OnPropertyChanged(nameof(IsClearScheduleButtonVisible));
    }
    
    protected override string GetKebabMenuTitle() => Address;

    private void OpenLocationInMaps()
    {
        // Opening the map is blocked in historical views. The Directions chip below has no such
        // check.
        if (IsHistorical)
        {
            return;
        }
            
        MapNavigateUtils.OpenInMap(address: Address);
    }

    private async Task OnChipSelectedAsync(ChipItemViewModel chip)
    {
        switch (chip.ActionType)
        {
            case ChipActionType.Call:
                await CallAsync();
                break;
            case ChipActionType.Direction:
                await MapNavigateUtils.NavigateTo(address: Address);
                break;
        }
    }

    protected override Task OnActionSelectedAsync(ActionItemViewModel action)
    {
        // Navigates to the route for the action first, then runs the action's own command and
        // returns its task. Types without a mapping go to the Empty route.
        var actionType = action.OrderActionType;
        NavigateTo(Param, ActionToRoute(actionType));
        return action.SelectCommand.ExecuteAsync();
    }

    private void OnTileNavigationRequested(OrderTileNavigationRequestedMessage obj)
    {
        // Tiles for a different order, or for the same order in the other historical mode, are
        // ignored.
        if (obj.OrderId != Param.OrderId || obj.IsHistorical != Param.IsHistorical)
        {
            return;
        }

        var actionType = obj.OrderActionType;
        
        // The route is handed to the host through the event instead of navigating from here.
        ChildNavigationEvent?.Invoke(this, new NavigationArgs(
            Param,
            ActionToRoute(actionType)));
    }

    private static NavigationRoutes ActionToRoute(OrderActionType actionType)
    {
        return actionType switch
        {
            OrderActionType.Notes => NavigationRoutes.OrderNotes,
            OrderActionType.Items => NavigationRoutes.OrderItems,
            OrderActionType.Systems => NavigationRoutes.OrderSystems,
            OrderActionType.Documents => NavigationRoutes.OrderDocuments,
            OrderActionType.Forms => NavigationRoutes.OrderForms,
            OrderActionType.Signatures => NavigationRoutes.OrderSignatures,
            OrderActionType.Payments => NavigationRoutes.OrderPaymentDetails,
            _ => NavigationRoutes.Empty
        };
    }
    
    private async Task ShowSelectEditDialog()
    {
        var actionType = await ModalActionSheetService.ShowEditSummaryActionSheetAsync();

        // A dismissed sheet gives no value, and nothing happens.
        if (!actionType.TryGetValue(out var selectedAction))
        {
            return;
        }
        
        switch (selectedAction)
        {
            case OrderSummaryEditActionType.Contact:
                // The edit pages receive only the order id, while the action routes receive the
                // whole Param.
                NavigateTo(Param.OrderId, NavigationRoutes.OrderSummaryEditContact);
                break;
            case OrderSummaryEditActionType.Summary:
                NavigateTo(Param.OrderId, NavigationRoutes.OrderSummaryEdit);
                break;
        }
    }

    private async Task<string> GetSchedulesAsStringAsync(List<Schedule> schedules)
    {
        // The employee list is passed to each schedule so it can be formatted, one schedule per
        // line.
        var employees = await LookUpManager.GetEmployeesAsync();
        var schedulesAsStrings = schedules.Select(s => s.GetAsString(employees));
        
        return string.Join(Environment.NewLine, schedulesAsStrings);
    }

    private void ShowContractInformation()
    {
        NavigateTo(ContractInformation, NavigationRoutes.OrderSummaryContractInformation);
    }
    
    private void ShowRequest()
    {
        NavigateTo(Request, NavigationRoutes.OrderSummaryRequest);
    }

    private void ShowHandlingNote()
    {
        TextModalSheet.ShowWarningTextModalSheet(SpecialNote);
    }
    
    private async Task<string> GetTermAsync(Guid termId)
    {
        var termDescription = (await LookUpManager.GetTermTypesAsync())
            .FirstOrDefault(t => t.Id == termId)?.Desc;

        // A found description is wrapped in parentheses, so "X" becomes "(X)". An unknown term id
        // or empty description gives an empty string.
        return string.IsNullOrEmpty(termDescription) ? string.Empty : $"({termDescription})";
    }

    private async Task CallAsync()
    {
        // Calls are blocked in historical views, and otherwise are placed only after the user
        // confirms in the action sheet.
        if (IsHistorical)
        {
            return;
        }
        
        var shouldCall = await ActionSheetService.ShowCallActionSheetAsync(ContactName, PhoneNumber);
        
        if (shouldCall)
        {
            UserContactUtils.MakeCallTo(PhoneNumber);
        }
    }
}
