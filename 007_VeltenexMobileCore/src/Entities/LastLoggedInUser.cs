namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Single row, kept under the default Id (Guid.Empty).
/// </summary>
public class LastLoggedInUser : VeltenexBusinessEntityBase
{
    public string Username { get; set; }
    public string CompanyId { get; set; }
}
