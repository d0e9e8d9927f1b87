/*
 * Describes a stored file attached to a record, with its type, timestamps, size and the links it
 * belongs to.
 */
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Entities;

public class Document
{
    public string FileName { get; set; }
    public string FilePath { get; set; }
    public DocumentType DocType { get; set; }
    public DateTime FileCreated { get; set; }
    public DateTime LastModified { get; set; }
    public string Extension { get; set; }
    public long FileSize { get; set; }

    /// <summary>
    /// SQLiteNetExtensions stores this array as text in SublinkBlobbed.
    /// </summary>
    [TextBlob(nameof(SublinkBlobbed))]
    public DocumentSublink[] Sublinks { get; set; }

    public string SublinkBlobbed { get; set; }
}
