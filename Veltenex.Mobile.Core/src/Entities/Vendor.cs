/*
 * Stored vendor: its identifier and name, with nothing else kept.
 */
namespace Veltenex.Mobile.Core.Entities;

public class Vendor : VeltenexBusinessEntityBase
{
    public string VendorId { get; set; }
    public string Name { get; set; }
}
