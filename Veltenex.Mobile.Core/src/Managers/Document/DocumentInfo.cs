/*
 * Immutable snapshot that joins a stored document record with its local download state and local
 * file path.
 */
using System;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;

namespace Veltenex.Mobile.Core.Managers.Document
{
  public class DocumentInfo
  {
    public Guid OrderId { get; }
    
    public string Name { get; }

    public DateTime DateTimeCreated { get; }

    public string Size { get; }

    public DocumentType Type { get; }

    public string Extension { get; }

    public DocumentLoadingState State { get; }

    public string LocalFilePath { get; }

    public string ExternalFilePath { get; }

    public DocumentSublink LinkedSystem { get; }

    public DocumentSublink[] Sublinks { get; }

    public DocumentInfo(Guid orderId, Veltenex.Mobile.Core.Entities.Document dbDocument, DocumentLoadingState state, string localFilePath)
    {
      OrderId = orderId;
      Name = dbDocument.FileName;
      DateTimeCreated = dbDocument.FileCreated;
      Type = dbDocument.DocType;
      // The size is kept as formatted text from GetSizeWithSuffix, not as a byte count.
      Size = dbDocument.FileSize.GetSizeWithSuffix();
      Extension = dbDocument.Extension;
      State = state;
      LocalFilePath = localFilePath;
      ExternalFilePath = dbDocument.FilePath;
      // A null sublink array becomes an empty one, so consumers can enumerate it without a check.
      Sublinks = dbDocument.Sublinks ?? Array.Empty<DocumentSublink>();
      // LinkedSystem is only the first sublink, or null when there are none, and any further
      // sublinks appear only in Sublinks.
      LinkedSystem = dbDocument.Sublinks == null || dbDocument.Sublinks.Length == 0 ? null : dbDocument.Sublinks[0];
    }
  }
}
