namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// A code and its description, as the back office sends most lookups.
/// </summary>
public class LookUp : VeltenexBusinessEntityBase
{
    public string Code { get; set; }
    public string Desc { get; set; }
}
