/*
 * Document handling of an order for the screens. It lists DocumentInfo entries, starts loading a
 * file and reports file state through FileStateChanged. It checks a file before upload, and saves,
 * updates or deletes documents. It also prepares files in a temp directory for editing, with
 * cleanup after a cancelled upload. Unlike IDocumentManager, saving takes a local temp path
 * instead of a size.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Document.FileSystem;

namespace Veltenex.Mobile.Core.Managers.Document;

public interface IDocumentsFacade
{
    event EventHandler<DocumentStateChangedEventArgs> FileStateChanged;
    Task<IEnumerable<DocumentInfo>> GetOrderDocuments(Guid orderId);
    Task<DocumentInfo> GetOrderDocument(Guid orderId, string fileName);
    Task StartLoadingDocument(Guid orderId, string fileName);
    Task<IEnumerable<DocumentType>> GetDocumentTypes(Guid orderId);
    bool CheckIfFileCanBeUploaded(string fullPath, out string errorMessage);
    Task SaveNewDocument(Guid orderId, string localTempPath, string name, DocumentType type, Guid? linkedSystem);
    Task UpdateExistingDocument(Guid orderId, DocumentInfo documentToChange, string newName, DocumentType newType, LinkedSystemParameter newLinkedSystem);
    Task DeleteDocument(Guid orderId, DocumentInfo document);
    Task<string> PrepareDocumentForEditing(Guid orderId, CoreFileResult fileResult, bool keepOriginalName);
    Task<string> ReplaceFileInTempDirectory(byte[] data, string originalFileName);
    Task CleanupAfterCancelledUpload();
}
