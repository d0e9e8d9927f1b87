namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Appointment status; same flags as order statuses, kept in its own table.
/// </summary>
public class ApptOrdSts : OrdSts
{
}
