using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

/// <summary>
/// ViewModel for the combined work list view.  This class extends the base
/// pendings view model to include a shared list of appointments and work orders.
/// It thereby allows the home page to display both entities in a single,
/// cohesive work list.
/// </summary>
[SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
public class CombinedLayoutHomeViewModel : PendingsViewModel
{
	/// <summary>
	/// Gets or sets the <see cref="IAppointmentManager"/> used to load appointments.
	/// The manager is injected via TinyIoC.
	/// </summary>
	[Inject]
	public IAppointmentManager AppointmentManager { get; set; } = null!;

	/// <summary>
	/// Subscribes the view model to updates for both work orders and appointments.
	/// When either entity is updated the underlying list is refreshed.
	/// </summary>
	protected override void SubscribeToDataUpdates()
	{
		// First register the base class message handlers (e.g. work order updates)
		base.SubscribeToDataUpdates();

		// Listen for appointment updates and trigger a refresh of the combined list
		BusManager.Subscribe<AppointmentUpdatedMessage>(
			this,
			_ => OnListUpdated());
	}

	/// <summary>
	/// Fetches and sorts appointment schedules for the selected date in addition to
	/// the pending work orders.  The resulting array contains <see cref="HomeItemHolder"/>
	/// instances representing both types.  This allows the home view model to
	/// build a unified list.
	/// </summary>
	protected override async Task<HomeItemHolder[]> GetSortedHolders(
		WorkOrder[] pendingItems,
		DateTime filterDateLocal)
	{
		// Load appointments for the currently selected day
		var appointments = await AppointmentManager.GetAppointmentsByDateAsync(
			DateTimeRange.Create(filterDateLocal));

		// Load the work order and quote statuses
		var (orderStatuses, quoteStatuses) = await GetOrderAndQuoteStatuses();

		// Load appointment statuses
		var appointmentsStatuses = await AppointmentManager.GetStatusesAsync();

		// Build holders for work orders.  The base implementation sorts them
		// separately; we reuse its helper via CreateWorOrderItemHolder.
		IEnumerable<HomeItemHolder> workOrderHolders = pendingItems.Select(
			workOrder => CreateWorOrderItemHolder(
				filterDateLocal,
				workOrder,
				quoteStatuses,
				orderStatuses));

		// Build holders for appointments.  These holders do not have an employee ID
		// and are considered available for all users.
		IEnumerable<HomeItemHolder> appointmentHolders = appointments.Select(
			appointment =>
				CreateAppointmentItemHolder(appointment, appointmentsStatuses));

		// Combine the two sets and sort them.  Appointments and work orders are
		// combined in a single list.  Sorting is based on scheduled time.
		return workOrderHolders
			.Concat(appointmentHolders)
			.OrderByDescending(w => w.ScheduledTime.HasValue)
			.ThenBy(w => w.ScheduledTime)
			.ToArray();
	}

	/// <summary>
	/// Builds the holder for an appointment. Completion comes from the status whose Status equals
	/// the appointment's. There is no employee or date, so the item is always available.
	/// </summary>
	private static HomeItemHolder CreateAppointmentItemHolder(
		Entities.Appointment appointment,
		List<ApptOrdSts> statuses)
	{
		var isCompleted = statuses
			.FirstOrDefault(status => status.Status == appointment.Status)
			.IsOrderQuoteCompletionStatus();

		// The start time is also the sort key, so appointments interleave with work orders by time
		// instead of being grouped after them.
		var scheduledTime = appointment.StartTime;

		// This constructor always sets IsAvailable to true, so PopulateChildrenLists never drops
		// an appointment.
		return new HomeItemHolder(
			appointment: appointment,
			isCompleted: isCompleted,
			scheduledTime: scheduledTime);
	}
}
