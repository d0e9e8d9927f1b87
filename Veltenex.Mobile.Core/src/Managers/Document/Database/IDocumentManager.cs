/*
 * Stored document records of an order, found by order id and file name. They can be listed, read
 * singly, renamed or retyped with a linked system change, added with a size, or deleted.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.Document.Database;

public interface IDocumentManager
{
    Task<IEnumerable<Entities.Document>> GetOrderDocuments(Guid orderId);
    Task<Entities.Document> GetOrderDocument(Guid orderId, string fileName);
    Task<IEnumerable<DocumentType>> GetDocumentTypes(Guid orderId);
    Task UpdateExistingDocument(Guid orderId, string oldName, string newName, DocumentType newType, LinkedSystemParameter linkedSystemChange);
    Task<Entities.Document> SaveNewDocument(Guid orderId, string name, DocumentType type, long size, DocumentSublink linkedSystem);
    Task DeleteDocument(Guid orderId, string fileName);
}
