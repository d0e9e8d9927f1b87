// System (equipment) type; Entities.System.Type holds its Type.
namespace Veltenex.Mobile.Core.Entities;

public class EqType : VeltenexBusinessEntityBase
{
    public string Type { get; set; }
    public string Desc { get; set; }
}
