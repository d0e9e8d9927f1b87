// Stored twin of Mobile.Core.Forms.Common.PDFObject: the field's data without its behaviour.
namespace Veltenex.Mobile.Core.Entities.Forms;

public class PDFObject
{
    public string FieldId { get; set; }
    public string FieldName { get; set; }
    public string DisplayName { get; set; }
    public string FieldType { get; set; }
    public string FieldValue { get; set; }
    public string FieldExportValue { get; set; }
    public int TabOrder { get; set; }
    public bool Required { get; set; }
    public bool ReadOnly { get; set; }
    public bool EditAfterCustomerSign { get; set; }
    public bool IsImageFromCoreApp { get; set; }
    public List<OptionList> OptionList { get; set; }
    public List<(string Value, string Description)> AutoFillOptions { get; set; }
    public MappedData MappedData { get; set; }
    public List<Permission> Permissions { get; set; }
}
