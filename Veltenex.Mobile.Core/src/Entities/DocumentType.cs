namespace Veltenex.Mobile.Core.Entities;

public class DocumentType : VeltenexBusinessEntityBase
{
    public string Type { get; set; }
    public string DocDesc { get; set; }
    public string FileNamePrefix { get; set; }
    public string SubFolder { get; set; }

    // "Y" for a document type of quotes, anything else for one of orders.
    public string Quote { get; set; }

    public bool GetIsQuote()
    {
        return Quote == "Y";
    }
}
