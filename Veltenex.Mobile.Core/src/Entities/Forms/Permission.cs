namespace Veltenex.Mobile.Core.Entities.Forms;

public class Permission
{
    public string Role { get; set; }
    public bool CanEdit { get; set; }
}
