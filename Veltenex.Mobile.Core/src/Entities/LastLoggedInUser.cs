// Single row, kept under the default Id (Guid.Empty).
namespace Veltenex.Mobile.Core.Entities;

public class LastLoggedInUser : VeltenexBusinessEntityBase
{
    public string Username { get; set; }
    public string CompanyId { get; set; }
}
