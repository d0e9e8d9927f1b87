using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Keeps each order's documents in Documents/{orderId}/ and working copies in Temp/, both under
    /// the platform folders of IPathUtility.
    /// </summary>
    public class CoreDocumentFilesystemManager : ICoreDocumentFilesystemManager
    {
        private const int DocumentsKeptDays = 30;

        private readonly IPathUtility PathUtility;

        public CoreDocumentFilesystemManager(IPathUtility pathUtility)
        {
            PathUtility = pathUtility;
        }

        private string DocumentsDirectory => PathUtility.GetPath(DocumentPaths.Documents);

        private string TempDirectory => PathUtility.GetPath(DocumentPaths.Temp);

        public bool CheckIfDocumentExist(Guid orderId, string fileName) => File.Exists(GetFileFullPath(orderId, fileName));

        public string GetFileFullPath(Guid orderId, string fileName) => Path.Combine(DocumentsDirectory, orderId.ToString(), fileName);

        public void SaveDocument(byte[] data, Guid orderId, string fileName) => Write(GetFileFullPath(orderId, fileName), data);

        /// <summary>
        /// Null when the file does not exist; videos are told by the file's MIME type.
        /// </summary>
        public CoreFileValidationData GetFileValidationData(string fileLocalPath)
        {
            if (!File.Exists(fileLocalPath))
                return null;

            return new CoreFileValidationData
            {
                FileSizeBytes = new FileInfo(fileLocalPath).Length,
                IsVideo = MimeTypes.GetMimeType(fileLocalPath).StartsWith("video/", StringComparison.OrdinalIgnoreCase)
            };
        }

        public void ClearTempDirectory()
        {
            if (Directory.Exists(TempDirectory))
                Directory.Delete(TempDirectory, true);
        }

        public Task<string> CopyFileToTempLocationPreserveExtension(string newName, CoreFileResult file)
            => CopyFileToNewDirLocationPreserveExtension(TempDirectory, newName, file);

        public string CopyFileToTempLocationPreserveExtension(string fileName, byte[] data, string newName = null)
        {
            var path = Path.Combine(TempDirectory, (newName ?? Path.GetFileNameWithoutExtension(fileName)) + Path.GetExtension(fileName));
            Write(path, data);
            return path;
        }

        public async Task<string> CopyFileToNewDirLocationPreserveExtension(string newDir, string newName, CoreFileResult file)
        {
            var path = Path.Combine(newDir, newName + Path.GetExtension(file.FileName));
            Directory.CreateDirectory(newDir);
            using (var source = await file.OpenReadAsync())
            using (var target = File.Create(path))
            {
                await source.CopyToAsync(target);
            }

            return path;
        }

        public void RenameExistingDocument(Guid orderId, string oldName, string newName)
        {
            var oldPath = GetFileFullPath(orderId, oldName);
            if (File.Exists(oldPath))
                File.Move(oldPath, GetFileFullPath(orderId, newName), true);
        }

        public string SaveNewFileToOrderDocuments(Guid orderId, string fileLocalPath, string name)
        {
            var path = GetFileFullPath(orderId, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(fileLocalPath, path, true);
            return path;
        }

        public void DeleteDocument(Guid orderId, string fileName) => File.Delete(GetFileFullPath(orderId, fileName));

        public byte[] ReadFileAsData(string localFilePath) => File.ReadAllBytes(localFilePath);

        /// <summary>
        /// Deletes downloaded documents not written for DocumentsKeptDays days.
        /// </summary>
        public Task CleanUpOldDocumentsAsync() => Task.Run(() =>
        {
            if (!Directory.Exists(DocumentsDirectory))
                return;

            var limit = DateTime.UtcNow.AddDays(-DocumentsKeptDays);
            foreach (var file in Directory.GetFiles(DocumentsDirectory, "*", SearchOption.AllDirectories).Where(f => File.GetLastWriteTimeUtc(f) < limit))
                File.Delete(file);
        });

        /// <summary>
        /// A name already taken gets " (n)" before its extension.
        /// </summary>
        public string RenameFileAndGetNewName(Guid attachID, string oldFileName, string newFileName)
        {
            var name = newFileName;
            for (var n = 1; !name.Equals(oldFileName, StringComparison.OrdinalIgnoreCase) && CheckIfDocumentExist(attachID, name); n++)
                name = $"{Path.GetFileNameWithoutExtension(newFileName)} ({n}){Path.GetExtension(newFileName)}";

            RenameExistingDocument(attachID, oldFileName, name);
            return name;
        }

        private static void Write(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }
    }
}
