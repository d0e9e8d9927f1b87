// A code and its description, as the back office sends most lookups.
namespace Veltenex.Mobile.Core.Entities;

public class LookUp : VeltenexBusinessEntityBase
{
    public string Code { get; set; }
    public string Desc { get; set; }
}
