// Appointment (activity) type.
namespace Veltenex.Mobile.Core.Entities;

public class AppType : LookUp
{
}
