/*
 * File storage contract for documents grouped by an order Guid, plus temporary copies, renames,
 * reads and cleanup.
 */
using System;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    public interface ICoreDocumentFilesystemManager
    {
        /// <summary>
        /// Order-scoped members take an order Guid and a file name, and GetFileFullPath resolves
        /// that pair to a path.
        /// </summary>
        bool CheckIfDocumentExist(Guid orderId, string fileName);
        string GetFileFullPath(Guid orderId, string fileName);
        void SaveDocument(byte[] data, Guid orderId, string fileName);
        CoreFileValidationData GetFileValidationData(string fileLocalPath);
        void ClearTempDirectory();
        /// <summary>
        /// One overload copies a picked CoreFileResult asynchronously; the other copies raw bytes
        /// synchronously, with newName optional.
        /// </summary>
        Task<string> CopyFileToTempLocationPreserveExtension(string newName, CoreFileResult file);
        string CopyFileToTempLocationPreserveExtension(string fileName, byte[] data, string newName = null);
        Task<string> CopyFileToNewDirLocationPreserveExtension(string newDir, string newName, CoreFileResult file);
        void RenameExistingDocument(Guid orderId, string oldName, string newName);
        string SaveNewFileToOrderDocuments(Guid orderId, string fileLocalPath, string name);
        void DeleteDocument(Guid orderId, string fileName);
        byte[] ReadFileAsData(string localFilePath);
        Task CleanUpOldDocumentsAsync();
        /// <summary>
        /// This one is keyed by attachID rather than an order Guid, and it returns the resulting
        /// name.
        /// </summary>
        string RenameFileAndGetNewName(Guid attachID, string oldFileName, string newFileName);
    }
}
