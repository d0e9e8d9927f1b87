/*
 * Builds the home work list for one date. Refresh gets the current date, loads that day's
 * scheduled work orders plus the unscheduled ones, and starts a service history load for their
 * customers. The overridable GetSortedHolders then turns the orders into sorted holders.
 * Unavailable holders are dropped and the rest are split into pending and completed view models.
 * Pending work orders may be trimmed by a session rule, and a section header goes before each
 * non-empty group. CurrentUser is set in InitializeAsync and read while building holders, and bus
 * messages trigger the same refresh.
 */
using System.Diagnostics.CodeAnalysis;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

/// <summary>
/// Shows pendings for employee.
/// </summary>
[SuppressMessage("ReSharper", "VirtualMemberNeverOverridden.Global")]
[SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
public class PendingsViewModel : HomeSubPageViewModel<HomeItemViewModel>, IEmptyStateAwareViewModel
{
    /// <summary>
    /// Null until InitializeAsync finishes; CreateWorOrderItemHolder dereferences its EmpId, so
    /// holders cannot be built before then.
    /// </summary>
    private Employee CurrentUser;

	/// <summary>
	/// Gets or sets the <see cref="IServiceHistoryManager"/>
	/// injected via TinyIoC.
	/// </summary>
	[Inject]
	public IServiceHistoryManager ServiceHistoryManager { get; set; } = null!;

	/// <summary>
	/// Gets or sets the <see cref="ILookUpManager"/>
	/// injected via TinyIoC.
	/// </summary>
	[Inject]
	public ILookUpManager LookUpManager { get; set; } = null!;

	/// <summary>
	/// Gets or sets the <see cref="ISmSessionStorage"/>
	/// injected via TinyIoC.
	/// </summary>
	[Inject]
	public ISmSessionStorage SmSessionStorage { get; set; } = null!;

    /// <inheritdoc/>
    public override string EmptyViewTitle => AppStrings.MyWorkEmptyViewTitle;

	/// <inheritdoc/>
    public override string EmptyViewDescription =>
        AppStrings.EmptyViewDescription;

	/// <summary>
	/// Subscribes to data update notifications for relevant orders.
	/// </summary>
	protected override void SubscribeToDataUpdates()
	{
		// Each of these messages reruns the whole date refresh through OnListUpdated.
		BusManager.Subscribe<OrderUpdatedMessage>(this, _ => OnListUpdated());
		BusManager.Subscribe<AllOrdersUpdatedMessage>(this, _ => OnListUpdated());
		BusManager.Subscribe<ScheduleUpdatedMessage>(this, _ => OnListUpdated());
	}

	/// <inheritdoc/>
	public override async Task InitializeAsync()
	{
		await base.InitializeAsync();
		// Runs after the base initialization has completed.
		CurrentUser = await LookUpManager.GetLoggedEmployeesAsync();
	}

	/// <summary>
	/// Refreshes the items collection.
	/// </summary>
	/// <returns>Completed task.</returns>
	private async Task RefreshItemsAsync(DateTime filterDate)
	{
		var workOrders = await GetWorkOrdersByDateAsync(filterDate);

		var items = (await ProduceViewModelsAsync(workOrders, filterDate)).ToList();

		this.ItemsCollection.ReplaceWith(items);
	}

	private async Task<WorkOrder[]> GetWorkOrdersByDateAsync(DateTime filterDateLocal)
	{
		// The day's scheduled orders, then the stored orders that have no schedule.
		var workOrders =
			(await WorkOrderManager.GetWorkOrdersByDateAsync(
				DateTimeRange.Create(filterDateLocal)))
			.Concat(await WorkOrderManager.GetWorkOrdersWithoutScheduleAsync()).ToArray();

		// Orders without a first client are skipped, and Distinct makes the history load request
		// each customer once.
		var allCustomerIds = workOrders
			.Select(order => order.Client.FirstOrDefault())
			.Where(client => client != null)
			.Select(client => client.Id)
			.Distinct()
			.ToArray();

		ServiceHistoryManager.StartLoadHistoryData(allCustomerIds);

		return workOrders;
	}

	private async Task<IEnumerable<HomeItemViewModel>> ProduceViewModelsAsync(
    WorkOrder[] pendingItems,
    DateTime filterDateLocal)
	{
		// With no orders, GetSortedHolders is not called at all, including any override, and the
		// list gets no section headers.
		if (pendingItems.Length == 0)
		{
			return Enumerable.Empty<HomeItemViewModel>();
		}

		var sortedHolders = await GetSortedHolders(pendingItems, filterDateLocal);

		var (pendingItemsViewModels, completedItemsViewModels) =
			PopulateChildrenLists(sortedHolders);

		// Only the pending group is trimmed; completed items are always kept in full.
		pendingItemsViewModels = TrimWorkOrdersIfNeeded(pendingItemsViewModels);

		return BuildFinalListFromChildren(pendingItemsViewModels, completedItemsViewModels);
	}

	/// <summary>
	/// This method use as additional sorting for the work orders. It could be override if sorting
	/// should be differ for different classes.
	/// </summary>
	/// <param name="pendingItems">Pendings to sorting.</param>
	/// <param name="filterDateLocal">Filter date.</param>
	/// <returns>Sorted result.</returns>
	protected virtual async Task<HomeItemHolder[]> GetSortedHolders(
		WorkOrder[] pendingItems, DateTime filterDateLocal)
	{
		if (pendingItems.Length == 0)
		{
			return Array.Empty<HomeItemHolder>();
		}

		var (orderStatusesList, quoteStatusesList) =
			await GetOrderAndQuoteStatuses();

		// Descending on "has a time" puts scheduled holders first, then sorts them by ascending
		// time; unscheduled ones keep their input order. For example, 10:00, none, 09:00 becomes
		// 09:00, 10:00, none.
		return pendingItems.Select(
				workOrder =>
					CreateWorOrderItemHolder(
						filterDateLocal, workOrder, quoteStatusesList, orderStatusesList))
			.OrderByDescending(w => w.ScheduledTime != null)
			.ThenBy(w => w.ScheduledTime)
			.ToArray();
	}

	private List<HomeItemViewModel> TrimWorkOrdersIfNeeded(
		List<HomeItemViewModel> viewModels)
	{
		var (isDisplayMaxSchedules, displayMaxSchedulesValue) =
			SmSessionStorage.GetDisplayMaxSchedulesRule();

		// Count covers every view model, but only work orders count toward the limit. With a limit
		// of 2, [WO, Appt, WO, WO] has 4 > 2 items, so it becomes [WO, Appt, WO].
		var isTrimEnabled = isDisplayMaxSchedules && displayMaxSchedulesValue < viewModels.Count;
		if (!isTrimEnabled)
		{
			return viewModels;
		}

		var trimmed = new List<HomeItemViewModel>(viewModels.Count);
		var visibleWorkOrders = 0;

		foreach (var viewModel in viewModels)
		{
			// Items that are not work orders, such as appointments, pass through without using up
			// the limit.
			if (viewModel is PendingItemViewModel)
			{
				if (visibleWorkOrders >= displayMaxSchedulesValue)
				{
					continue;
				}
				visibleWorkOrders++;
			}

			trimmed.Add(viewModel);
		}

		return trimmed;
	}

	protected HomeItemHolder CreateWorOrderItemHolder(DateTime filterDateLocal, WorkOrder workOrder, List<OrdSts> quoteStatusesList, List<OrdSts> orderStatusesList)
	{
		// The status is looked up by StatusId in the quote or order status list, chosen by
		// IsQuote.
		var availableStatuses = workOrder.IsQuote ? quoteStatusesList : orderStatusesList;
		var workOrderStatus = availableStatuses.FirstOrDefault(status => status.Id == workOrder.StatusId);

		var isAvailable = workOrderStatus.IsOrderQuoteWithThiStatusAvailableOnMobile();
		var isCompleted = workOrderStatus.IsOrderQuoteCompletionStatus();
		// The first schedule for the current employee that starts within the filter day; it is
		// null when there is none or Schedules is null.
		var scheduledTime = workOrder
			.Schedules
			?.Where(s =>
				s.EmployeeId == CurrentUser.EmpId &&
				DateTimeRange.Create(filterDateLocal).Contains(s.StartTime))
			.FirstOrDefault()?.StartTime;

		// Only the date part of the filter date is stored for the view model.
		return new HomeItemHolder(workOrder, filterDateLocal.Date, CurrentUser.EmpId, isAvailable, isCompleted, scheduledTime);
	}

	private (List<HomeItemViewModel>, List<HomeItemViewModel>) PopulateChildrenLists(
	HomeItemHolder[] sortedHolders)
	{
		var pending = new List<HomeItemViewModel>();
		var completed = new List<HomeItemViewModel>();

		foreach (var sorted in sortedHolders)
		{
			// Availability is decided per status, so unavailable items appear in neither group.
			if (!sorted.IsAvailable)
			{
				continue;
			}

			var vm = sorted.ProduceViewModel();
			if (sorted.IsCompleted)
			{
				completed.Add(vm);
			}
			else
			{
				pending.Add(vm);
			}
		}

		return (pending, completed);
	}

	private static IEnumerable<HomeItemViewModel> BuildFinalListFromChildren(
	List<HomeItemViewModel> pendingItemsViewModels,
	List<HomeItemViewModel> completedItemsViewModels)
	{
		var finalList = new List<HomeItemViewModel>();

		if (pendingItemsViewModels.Count > 0)
		{
			// On an empty list, inserting at 0 is the same as adding, so the pending header comes
			// first.
			finalList.Insert(0,
				new HomeSectionItemViewModel(
					AppStrings.Pending,
					pendingItemsViewModels.Count));

			finalList.AddRange(pendingItemsViewModels);
		}

		if (completedItemsViewModels.Count > 0)
		{
			// Both branches give finalList.Count, so the completed header always lands right after
			// the pending section; with 3 pending items it is inserted at index 4.
			finalList.Insert(
				finalList.Count == 0 ? 0 : finalList.Count,
				new HomeSectionItemViewModel(
					AppStrings.Completed,
					completedItemsViewModels.Count));

			finalList.AddRange(completedItemsViewModels);
		}

		return finalList;
	}

	protected async Task<(List<OrdSts>, List<OrdSts>)> GetOrderAndQuoteStatuses()
	{
		// Both requests start before either is awaited, so they run at the same time; the awaits
		// after WhenAll only read the finished results.
		var allOrderStatusesAsync = WorkOrderManager.GetAllOrderStatusesAsync();
		var allQuoteStatusesAsync = WorkOrderManager.GetAllQuoteStatusesAsync();

		await Task.WhenAll(allOrderStatusesAsync, allQuoteStatusesAsync);

		var orderStatusesList = await allOrderStatusesAsync;
		var quoteStatusesList = await allQuoteStatusesAsync;

		return (orderStatusesList, quoteStatusesList);
	}

	/// <summary>
	/// Async void for bus callbacks, so exceptions are caught and written to debug output instead
	/// of escaping to the caller.
	/// </summary>
	protected async void OnListUpdated()
	{
		try
		{
			await Refresh();
		}
		catch (Exception ex)
		{
			System.Diagnostics.Debug.WriteLine(ex);
		}
	}

	/// <inheritdoc/>
	protected override async Task UpdateDataInternally() => await Refresh();

	private async Task Refresh()
	{
		// The date comes from the base class and not from a caller argument.
		var filterDate = await GetCurrentDate();
		await RefreshItemsAsync(filterDate);
	}
}
