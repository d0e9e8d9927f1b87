using System.Diagnostics.CodeAnalysis;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

/// <summary>
/// Holder class for home page items.
/// Can hold either a <see cref="WorkOrder"/> or an <see cref="Appointment"/> and determine whether they are available for the current employee.
/// </summary>
public class HomeItemHolder
{
    /// <summary>
    /// Set only by the work-order constructor and read only when producing a PendingItemViewModel.
    /// Appointment holders leave it and CurrentUserEmpId at their defaults.
    /// </summary>
    private readonly DateTime CurrentDate;

    /// <summary>
    /// Gets the current user empId.
    /// </summary>
    private readonly string CurrentUserEmpId;

    /// <summary>
    /// Appointment entity.
    /// </summary>
    private readonly Entities.Appointment? Appointment;

    /// <summary>
    /// Work order entity.
    /// </summary>
    private readonly WorkOrder? WorkOrder;

    /// <summary>
    /// Indicates that appointment(s) work order(s) is completed.
    /// </summary>
    public bool IsCompleted { get; }

    /// <summary>
    /// Can be not defined if work is not scheduled.
    /// </summary>
    public DateTime? ScheduledTime { get; }

    /// <summary>
    /// Indicates that appointment is available for the current user.
    /// </summary>
    public bool IsAvailable { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HomeItemHolder"/> class for a work order.
    /// </summary>
    /// <param name="workOrder">The work order provided.</param>
    /// <param name="currentDate">The selected date.</param>
    /// <param name="currentUserEmpId">Indicates current user.</param>
    /// <param name="isAvailable">Indicates appointment available.</param>
    /// <param name="isCompleted">Indicates that appointment(s) work order(s) is completed.</param>
    /// <param name="scheduledTime">The scheduled time.</param>
    public HomeItemHolder(
        WorkOrder workOrder,
        DateTime currentDate,
        string currentUserEmpId,
        bool isAvailable,
        bool isCompleted,
        DateTime? scheduledTime)
    {
        CurrentDate = currentDate;
        CurrentUserEmpId = currentUserEmpId;
        IsAvailable = isAvailable;
        IsCompleted = isCompleted;
        WorkOrder = workOrder;
        ScheduledTime = scheduledTime;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HomeItemHolder"/> class with the specified parameters.
    /// </summary>
    /// <param name="appointment">The <see cref="Appointment"/> provided.</param>
    /// <param name="isCompleted">Indicates that appointment(s) work order(s) is completed.</param>
    /// <param name="scheduledTime">The scheduled time.</param>
    public HomeItemHolder(Entities.Appointment appointment, bool isCompleted, DateTime? scheduledTime)
    {
        // Leaves WorkOrder null, which is what sends ProduceViewModel to the appointment branch.
        Appointment = appointment;
        ScheduledTime = scheduledTime;
        IsCompleted = isCompleted;
        // Appointments have no employee filter, so they always pass the availability check.
        IsAvailable = true;
    }

    /// <summary>
    /// Method that produce view model from the holder.
    /// </summary>
    /// <returns>Instance of View Model <see cref="HomeItemViewModel"/>.</returns>
    public HomeItemViewModel? ProduceViewModel()
    {
        // Each constructor sets exactly one entity, so at most one branch can match. The work
        // order is checked first.
        if (this.WorkOrder != null)
        {
            return new PendingItemViewModel(WorkOrder, IsCompleted, CurrentUserEmpId, CurrentDate);
        }

        if (this.Appointment != null)
        {
            return new AppointmentItemViewModel(Appointment, true);
        }

        // Reached only if a constructor was handed a null entity despite the non-nullable
        // parameter.
        return null;
    }
}
