/*
 * Contract of the appointment manager. It covers queries over stored appointments by schedule
 * range or without a schedule, bulk save and delete, and download of server details. It also
 * covers reads of attendees, statuses and types, and three edits that each change one appointment
 * found by its id.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Appointment;

namespace Veltenex.Mobile.Core.Managers.Appointment;

public interface IAppointmentManager
{
    Task<IEnumerable<Entities.Appointment>> GetAppointmentsByDateAsync(DateTimeRange schedDatesUtc);
    Task<IEnumerable<Entities.Appointment>> GetAppointmentsWithoutScheduleAsync();
    Task UpsertAppointmentsAsync(List<Entities.Appointment> appointments);
    Task DeleteAppointmentsAsync(List<Entities.Appointment> appointments);
    Task DownloadAppointmentsDetailAsync(List<Guid> appointmentIds);
    Task<Entities.Appointment> GetAppointmentDetailItemViewModelAsync(Guid appointmentId);
    Task<List<AttendeeItemViewModel>> GetAppointmentAttendeeItemsAsync(List<string> attendees);
    Task<List<ApptOrdSts>> GetStatusesAsync();
    Task<IEnumerable<AppType>> GetTypesAsync();
    Task UpdateAppointmentAsync(Guid appointmentId, string typeCode, string contact, string phone);
    Task UpdateAppointmentStatusAsync(Guid appointmentId, string status);
    Task UpdateNoteAsync(Guid appointmentId, string note);
}
