namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// System (equipment) type; Entities.System.Type holds its Type.
/// </summary>
public class EqType : VeltenexBusinessEntityBase
{
    public string Type { get; set; }
    public string Desc { get; set; }
}
