/*
 * Pairs two Guids linking a document to a related record.
 */
namespace Veltenex.Mobile.Core.Entities;

public class DocumentSublink
{
    public Guid Sublink { get; set; }
    public Guid Doclink { get; set; }
}
