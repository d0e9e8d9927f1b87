/*
 * Adapts one appointment entity into a home feed row. Each display property reads straight through
 * to the wrapped entity on every access, so nothing is cached. The caption next to it is the same
 * for all items, and ShouldDisplayTitle is fixed per item.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class AppointmentItemViewModel : HomeItemViewModel
{
    public AppointmentItemViewModel(Entities.Appointment appointment, bool shouldDisplayTitle)
    {
        Appointment = appointment;
        ShouldDisplayTitle = shouldDisplayTitle;
    }

    public Guid Id => Appointment.Id;

    // Data model
    public Entities.Appointment Appointment { get; }

    // Parameters
    public bool ShouldDisplayTitle { get; }

    // Formatted properties
    public string IntervalTime => Appointment.GetIntervalTime();
    public string AppointmentTitle => AppStrings.Appointment;
    public string Title => Appointment.ActivityDesc;
    public string Note => Appointment.Note;
    public string Status => Appointment.Status;
}
