namespace Veltenex.Mobile.Core.Entities.Forms;

public class OptionList
{
    public string Name { get; set; }
    public string Description { get; set; }
}
