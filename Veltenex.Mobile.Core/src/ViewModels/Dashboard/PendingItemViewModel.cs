/*
 * Presents one work order as a pending home row for a given employee and day. The schedule-based
 * properties keep only the order's schedules that belong to currentUserEmpId and start on
 * selectedDate in local time. The kebab command shows an action sheet; the choice either places a
 * call or opens map directions to the order address.
 */
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.Extensions;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class PendingItemViewModel : HomeItemViewModel
{
    private readonly string currentUserEmpId;
    private readonly DateTime selectedDate;

    public PendingItemViewModel(WorkOrder workOrder, bool isCompleted, string currentUserEmpId, DateTime selectedDate)
    {
        this.currentUserEmpId = currentUserEmpId;
        this.selectedDate     = selectedDate;
        WorkOrder          = workOrder;
        IsCompleted        = isCompleted;
        ShowKebabMenuCommand = new SafeAsyncCommand(ShowKebabMenuAsync);
        // The item is built with new rather than resolved from the container, so BuildUp fills the
        // [Inject] services that the kebab command uses.
        TinyIoCContainer.Current.BuildUp(this);
    }

    // Services
    [Inject] public IActionSheetService ModalActionSheetService { get; set; }
    [Inject] public IUserContactUtils   UserContactUtils    { get; set; }

    // Data model
    private WorkOrder WorkOrder { get; set; }

    // Exposed properties
    public bool IsCompleted { get; }

    // Commands
    public IAsyncRelayCommand ShowKebabMenuCommand { get; }

    // Formatted properties
    public Guid   Id            => WorkOrder.Id;
    public string CompanyName      => WorkOrder.CompanyName;
    public string ItemId           => WorkOrder.GetOrderNo();
    public string Address          => WorkOrder.Address.GetFullAddress();
    public string Status           => WorkOrder.Status;
    public string WorkTypeDesc     => WorkOrder.GetWorkTypeWithFallback();
    public string DeptDesc         => WorkOrder.DeptDesc;
    /// <summary>
    /// Null Schedules yields false. A schedule matches only when its start, converted to local
    /// time, falls on the calendar day of selectedDate.
    /// </summary>
    public bool   HasStartTime     => WorkOrder.Schedules?.Where(s => s.EmployeeId == currentUserEmpId && s.StartTime.ToLocalTime().Date == selectedDate.Date).ToList().Any() ?? false;
    /// <summary>
    /// Uses the same filter as HasStartTime and returns the first match's formatted start, or null
    /// when nothing matches or Schedules is null.
    /// </summary>
    public string StartTime        => WorkOrder.Schedules?.Where(s => s.EmployeeId == currentUserEmpId && s.StartTime.ToLocalTime().Date == selectedDate.Date).ToList().FirstOrDefault()?.GetFormattedStartTime();
    public string Phone            => WorkOrder.MainPhoneNumber;
    /// <summary>
    /// Completed wins over quote, so a completed quote reports Completed.
    /// </summary>
    public PendingItemType ItemType =>
        IsCompleted ? PendingItemType.Completed :
        WorkOrder.IsQuote ? PendingItemType.Quote : PendingItemType.Order;

    // Commands' functions
    private async Task ShowKebabMenuAsync()
    {
        // Handle Kebab Click
        var actionResult = await ModalActionSheetService.ShowPendingItemActionSheetAsync(Address, WorkOrder.ContactName);
        if (!actionResult.TryGetValue(out var actionType)) return;

        // Action types other than Call and Direction fall through the switch and do nothing.
        switch (actionType)
        {
            case PendingItemActionType.Call:
                UserContactUtils.MakeCallTo(Phone);
                break;
            case PendingItemActionType.Direction:
                await MapNavigateUtils.NavigateTo(addressString: Address);
                break;
        }
    }
}
