namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Appointment (activity) type.
/// </summary>
public class AppType : LookUp
{
}
