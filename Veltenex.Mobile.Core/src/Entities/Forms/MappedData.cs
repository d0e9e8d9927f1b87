namespace Veltenex.Mobile.Core.Entities.Forms;

public class MappedData
{
    public string Name { get; set; }
    public string FieldType { get; set; }
}
