namespace Mobile.Core.Utilities.Calendar
{
    /// <summary>
    /// The type of appointment to create when exporting appointment to the device
    /// </summary>
    public enum CalendarAppointmentType
    {
        /// <summary>
        /// No lead attached.
        /// </summary>
        Appointment,
        /// <summary>
        /// Attaches a lead to the appointment. This adds the address to the appointment.
        /// </summary>
        Lead
    }
}
