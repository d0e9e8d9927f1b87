using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Order documents live in Documents/{orderId}/{fileName}; files being edited in Temp.
    /// </summary>
    public class CoreDocumentFilesystemManager : ICoreDocumentFilesystemManager
    {
        private const int DaysToKeepDocuments = 30;

        private readonly IPathUtility PathUtility;

        public CoreDocumentFilesystemManager(IPathUtility pathUtility) => PathUtility = pathUtility;

        private string DocumentsDirectory => PathUtility.GetPath(DocumentPaths.Documents);

        private string TempDirectory => PathUtility.GetPath(DocumentPaths.Temp);

        public bool CheckIfDocumentExist(Guid orderId, string fileName) => File.Exists(GetFileFullPath(orderId, fileName));

        public string GetFileFullPath(Guid orderId, string fileName)
        {
            var directory = Path.Combine(DocumentsDirectory, orderId.ToString());
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, fileName);
        }

        public void SaveDocument(byte[] data, Guid orderId, string fileName) => File.WriteAllBytes(GetFileFullPath(orderId, fileName), data);

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        public CoreFileValidationData GetFileValidationData(string fileLocalPath)
        {
            if (!File.Exists(fileLocalPath))
                return null;

            return new CoreFileValidationData
            {
                FileSizeBytes = new FileInfo(fileLocalPath).Length,
                IsVideo = Path.GetExtension(fileLocalPath).GetFileDocumentTypeByExtension(out _) == CoreMediaDocumentType.Video
            };
        }

        public void ClearTempDirectory()
        {
            foreach (var file in Directory.GetFiles(TempDirectory))
                File.Delete(file);
        }

        public Task<string> CopyFileToTempLocationPreserveExtension(string newName, CoreFileResult file)
            => CopyFileToNewDirLocationPreserveExtension(TempDirectory, newName, file);

        public string CopyFileToTempLocationPreserveExtension(string fileName, byte[] data, string newName = null)
        {
            var path = Path.Combine(TempDirectory, (newName ?? Path.GetFileNameWithoutExtension(fileName)) + Path.GetExtension(fileName));
            File.WriteAllBytes(path, data);
            return path;
        }

        public async Task<string> CopyFileToNewDirLocationPreserveExtension(string newDir, string newName, CoreFileResult file)
        {
            Directory.CreateDirectory(newDir);
            var path = Path.Combine(newDir, newName + Path.GetExtension(file.FileName));
            using (var source = await file.OpenReadAsync())
            using (var target = File.Create(path))
                await source.CopyToAsync(target);
            return path;
        }

        /// <summary>
        /// A document that was never downloaded has no local file to rename.
        /// </summary>
        public void RenameExistingDocument(Guid orderId, string oldName, string newName)
        {
            var oldPath = GetFileFullPath(orderId, oldName);
            if (File.Exists(oldPath))
                File.Move(oldPath, GetFileFullPath(orderId, newName), true);
        }

        public string SaveNewFileToOrderDocuments(Guid orderId, string fileLocalPath, string name)
        {
            var path = GetFileFullPath(orderId, name);
            File.Copy(fileLocalPath, path, true);
            return path;
        }

        public void DeleteDocument(Guid orderId, string fileName) => File.Delete(GetFileFullPath(orderId, fileName));

        public byte[] ReadFileAsData(string localFilePath) => File.ReadAllBytes(localFilePath);

        /// <summary>
        /// Removes the folders of orders whose documents were not touched for DaysToKeepDocuments days.
        /// </summary>
        public Task CleanUpOldDocumentsAsync() => Task.Run(() =>
        {
            var limit = DateTime.UtcNow.AddDays(-DaysToKeepDocuments);
            foreach (var directory in Directory.GetDirectories(DocumentsDirectory).Where(d => Directory.GetLastWriteTimeUtc(d) < limit))
                Directory.Delete(directory, true);
        });

        /// <summary>
        /// A new name without an extension keeps the old file's extension.
        /// </summary>
        public string RenameFileAndGetNewName(Guid attachID, string oldFileName, string newFileName)
        {
            var name = Path.HasExtension(newFileName) ? newFileName : newFileName + Path.GetExtension(oldFileName);
            RenameExistingDocument(attachID, oldFileName, name);
            return name;
        }
    }
}
