/*
 * Keeps appointments in the local database and sends edits to the server. Reads load every stored
 * appointment with its children and filter in memory. The three update methods share one order:
 * load the stored appointment, return quietly when it is missing, change and save it locally, call
 * the matching AppointmentProxy method, then publish AppointmentUpdatedMessage with the id.
 * Attendee names come from ILookUpManager, and type descriptions from the stored AppType rows.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Appointment;

/// <summary>
/// Appointments live in the local database; edits are saved there first and then queued for the
/// server through AppointmentProxy.
/// </summary>
public class AppointmentManager : SMBaseManager, IAppointmentManager
{
    /// <summary>
    /// Set by property injection through [Inject]. Every server call in this class goes through
    /// this proxy.
    /// </summary>
    [Inject] public AppointmentProxy AppointmentProxy { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }

    /// <summary>
    /// Appointments whose schedule starts inside the range.
    /// </summary>
    public async Task<IEnumerable<Entities.Appointment>> GetAppointmentsByDateAsync(DateTimeRange schedDatesUtc)
        => (await DbProxy.AllWithChildrenAsync<Entities.Appointment>()).Where(a => a.Schedule != null && schedDatesUtc.Contains(a.Schedule.StartTime)).ToList();

    /// <summary>
    /// Returns appointments with a null Schedule, which GetAppointmentsByDateAsync skips whatever
    /// the range.
    /// </summary>
    public async Task<IEnumerable<Entities.Appointment>> GetAppointmentsWithoutScheduleAsync()
        => (await DbProxy.AllWithChildrenAsync<Entities.Appointment>()).Where(a => a.Schedule == null).ToList();

    public Task UpsertAppointmentsAsync(List<Entities.Appointment> appointments) => DbProxy.SaveWithChildrenAsync<Entities.Appointment>(appointments);

    public Task DeleteAppointmentsAsync(List<Entities.Appointment> appointments) => DbProxy.DeleteAsync<Entities.Appointment>(appointments);

    /// <summary>
    /// Copies the server's details onto the stored appointments (or new ones); a detail without schedule keeps the stored one.
    /// </summary>
    public async Task DownloadAppointmentsDetailAsync(List<Guid> appointmentIds)
    {
        var response = await AppointmentProxy.GetAppointmentsDetailAsync(appointmentIds);
        var appointments = new List<Entities.Appointment>();
        // A null response or null Data yields no details, and the empty list is still passed to
        // the save below.
        foreach (var detail in response?.Data ?? [])
        {
            // Reusing the stored row keeps its id and anything not set below. Every listed field
            // except Schedule is overwritten, even with null.
            var appointment = await GetAppointmentDetailItemViewModelAsync(detail.Id) ?? new Entities.Appointment { Id = detail.Id };
            appointment.Status = detail.Status;
            appointment.Note = detail.Note;
            appointment.ActivityCode = detail.ActivityCode;
            appointment.ActivityDesc = detail.ActivityDesc;
            appointment.Contact = detail.Contact;
            appointment.Phone = detail.Phone;
            appointment.Schedule = detail.Schedule ?? appointment.Schedule;
            appointment.Address = detail.Address;
            // A missing attendee list is stored as an empty list rather than null.
            appointment.Attendees = detail.Attendees ?? [];
            appointments.Add(appointment);
        }

        // The save runs once after the loop, so an exception in any lookup above stores none of
        // the details.
        await UpsertAppointmentsAsync(appointments);
    }

    /// <summary>
    /// Despite its name, this returns the stored entity with its children. Callers treat a null
    /// result as an unknown id.
    /// </summary>
    public Task<Entities.Appointment> GetAppointmentDetailItemViewModelAsync(Guid appointmentId)
        => DbProxy.GetWithChildrenAsync<Entities.Appointment>(appointmentId);

    /// <summary>
    /// One row per attendee employee id, named from the employee lookup (the id itself when unknown).
    /// </summary>
    public async Task<List<AttendeeItemViewModel>> GetAppointmentAttendeeItemsAsync(List<string> attendees)
    {
        var employees = await LookUpManager.GetEmployeesAsync();
        var currentUser = await LookUpManager.GetLoggedEmployeesAsync();
        return (attendees ?? []).Select(empId =>
        {
            // For example, an attendee id with no lookup match is shown as the id itself. A match
            // with an empty Name shows First and Last joined by a space; otherwise Name is shown.
            var employee = employees.FirstOrDefault(e => e.EmpId == empId);
            var name = employee == null ? empId : employee.Name.IsEmpty() ? $"{employee.First} {employee.Last}" : employee.Name;
            return new AttendeeItemViewModel(name, empId == currentUser.EmpId);
        }).ToList();
    }

    /// <summary>
    /// Materialized into a list, while GetTypesAsync hands back the enumerable from the database
    /// call as it is.
    /// </summary>
    public async Task<List<ApptOrdSts>> GetStatusesAsync() => (await DbProxy.AllWithChildrenAsync<ApptOrdSts>()).ToList();

    public Task<IEnumerable<AppType>> GetTypesAsync() => DbProxy.AllWithChildrenAsync<AppType>();

    public async Task UpdateAppointmentAsync(Guid appointmentId, string typeCode, string contact, string phone)
    {
        var appointment = await GetAppointmentDetailItemViewModelAsync(appointmentId);
        if (appointment == null)
            return;

        appointment.ActivityCode = typeCode;
        // An unknown type code is still saved, with a null description.
        appointment.ActivityDesc = (await GetTypesAsync()).FirstOrDefault(t => t.Code == typeCode)?.Desc;
        appointment.Contact = contact;
        appointment.Phone = phone;
        // The local save comes first, so if the proxy call then throws, the device keeps the
        // change and no message is published.
        await DbProxy.SaveWithChildrenAsync(appointment);

        await AppointmentProxy.UpdateAppointmentAsync(appointmentId, typeCode, contact, phone);
        BusManager.Publish(new AppointmentUpdatedMessage(this, appointmentId));
    }

    /// <summary>
    /// Same order as UpdateAppointmentAsync: load, stop if unknown, save locally, call the proxy,
    /// publish.
    /// </summary>
    public async Task UpdateAppointmentStatusAsync(Guid appointmentId, string status)
    {
        var appointment = await GetAppointmentDetailItemViewModelAsync(appointmentId);
        if (appointment == null)
            return;

        appointment.Status = status;
        await DbProxy.SaveWithChildrenAsync(appointment);

        await AppointmentProxy.UpdateAppointmentStatusAsync(appointmentId, status);
        BusManager.Publish(new AppointmentUpdatedMessage(this, appointmentId));
    }

    /// <summary>
    /// Same order again; a null or empty note replaces the stored one.
    /// </summary>
    public async Task UpdateNoteAsync(Guid appointmentId, string note)
    {
        var appointment = await GetAppointmentDetailItemViewModelAsync(appointmentId);
        if (appointment == null)
            return;

        appointment.Note = note;
        await DbProxy.SaveWithChildrenAsync(appointment);

        await AppointmentProxy.UpdateNoteAsync(appointmentId, note);
        BusManager.Publish(new AppointmentUpdatedMessage(this, appointmentId));
    }
}
