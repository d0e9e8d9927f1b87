// Appointment status; same flags as order statuses, kept in its own table.
namespace Veltenex.Mobile.Core.Entities;

public class ApptOrdSts : OrdSts
{
}
