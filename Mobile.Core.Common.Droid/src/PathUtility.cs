/*
 * Resolves and manages the app's storage locations on Android and wraps common file operations
 * behind IPathUtility. Folder choice starts in GetPath, which maps a DocumentPaths value to a
 * subfolder under either AppDirectory (the MyDocuments special folder) or the context cache
 * directory, and creates that folder on demand. GetAbsolutePath, the DocumentPaths overloads of
 * CreateFile, MoveFile, CopyFile and CreateZip all build on GetPath, so calling them also creates
 * the target folder. The remaining members act on raw paths and do no folder mapping of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Java.Util.Zip;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid
{
    public class PathUtility : IPathUtility
    {
        private Context ApplicationContext => Application.Context;

        /// <summary>
        /// Subfolder name appended to the external files directory by PublicDirectory; the string
        /// constructor replaces the default.
        /// </summary>
        string PublicSubDirectory { get; set; } = "PestPac";

        public PathUtility()
        {
        }

        public PathUtility(string publicSubDirectory)
        {
            PublicSubDirectory = publicSubDirectory;
        }

        public string FilePath(string fileName)
        {
            // Only combines the path and does not create AppDirectory or check that the file
            // exists.
            return Path.Combine(AppDirectory, fileName);
        }

        public void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public void CreateFile(byte[] data, string path)
        {
            // Creates any missing parent folders first; a bare file name has an empty directory
            // part, which Directory.CreateDirectory rejects.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));

            using (var fileStream = new FileStream(path, FileMode.OpenOrCreate))
            {
                // OpenOrCreate keeps existing bytes, so the length is reset first; rewriting a
                // 100-byte file with 40 bytes leaves exactly 40 bytes instead of a stale 60-byte
                // tail.
                fileStream.SetLength(data.Length);
                fileStream.Write(data, 0, data.Length);
            }
        }

        public void CreateFile(Stream data, string path)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));

            using (var fileStream = new FileStream(path, FileMode.OpenOrCreate))
            {
                // Requires a stream that reports Length; the file is sized to it before the copy.
                fileStream.SetLength(data.Length);
                data.CopyTo(fileStream);
            }
        }

        /// <summary>
        /// Marked as an error, so any compiled reference fails to build; at runtime it returns the
        /// same path as AppDirectory.
        /// </summary>
        [Obsolete("Use GetPath", true)]
        public string DocumentsDirectory => AppDirectory;

        public string AppDirectory => System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        [Obsolete("Only available in iOS", true)]
        public string LibraryDirectory => throw new NotImplementedException();

        public string OSCacheDirectory => ApplicationContext.CacheDir.AbsolutePath;

        /// <summary>
        /// App-specific external storage plus PublicSubDirectory; the folder is not created here.
        /// </summary>
        public string PublicDirectory => System.IO.Path.Combine(ApplicationContext.GetExternalFilesDir(null).AbsolutePath, PublicSubDirectory);

        public bool FileExists(string path) => File.Exists(path);

        public byte[] ReadFile(string filePath)
        {
            if (FileExists(filePath))
            {
                return File.ReadAllBytes(filePath);
            }
            // Null, not an empty array, signals a missing file.
            return null;
        }

        public string CreateZip(string zipName, params string[] filePaths)
        {
            // The zip is always written into the Exports folder, which GetPath places in the cache
            // directory; FileMode.Create overwrites an earlier zip of the same name.
            var zipFilePath = GetAbsolutePath(DocumentPaths.Exports, zipName);
            var stream = new FileStream(zipFilePath, FileMode.Create);
            var zipStream = new ZipOutputStream(stream);
            var buffer = new byte[1024];

            foreach (var filePath in filePaths)
            {
                var srcFile = new Java.IO.FileInputStream(new FileInfo(filePath).FullName);
                // Each entry is named by the last path segment only, so two inputs with the same
                // file name in different folders produce duplicate entry names, which the Java zip
                // stream rejects.
                var zipEntry = new ZipEntry(filePath.Split(System.IO.Path.DirectorySeparatorChar).Last());
                zipStream.PutNextEntry(zipEntry);
                var len = 0;
                // Java Read returns -1 at end of stream, so the loop copies chunks of up to 1024
                // bytes until no more data remains.
                while ((len = srcFile.Read(buffer)) > 0)
                {
                    zipStream.Write(buffer, 0, len);
                }
                srcFile.Close();
                zipStream.CloseEntry();
            }

            // The zip stream is closed before the file stream so the archive's closing data is
            // written before the file is released.
            zipStream.Close();
            stream.Close();
            return zipFilePath;
        }

        public string GetPath(DocumentPaths documentPath)
        {
            string path;
            switch (documentPath)
            {
                case DocumentPaths.Support:
                case DocumentPaths.MessageCenter:
                case DocumentPaths.Root:
                case DocumentPaths.Dashboard:
                case DocumentPaths.Reports:
                case DocumentPaths.Applicators:

                    // Folders kept under AppDirectory.
                    path = System.IO.Path.Combine(AppDirectory, documentPath.GetStringValue());
                    break;
                case DocumentPaths.Temp:
                case DocumentPaths.Server:
                case DocumentPaths.Exports:
                case DocumentPaths.MobileSubscription:
                case DocumentPaths.Logs:

                    // Folders placed in the cache directory.
                    path = System.IO.Path.Combine(OSCacheDirectory, documentPath.GetStringValue());
                    break;
                case DocumentPaths.CreditCard:
                case DocumentPaths.ToDos:
                case DocumentPaths.Confirmations:
                case DocumentPaths.Contacts:
                case DocumentPaths.MapLocations:
                case DocumentPaths.Messages:
                case DocumentPaths.PestPaths:
                case DocumentPaths.Services:
                case DocumentPaths.ConfirmationsV2:

                    // These also go under the cache directory, same as the previous group.
                    path = System.IO.Path.Combine(OSCacheDirectory, documentPath.GetStringValue());
                    break;
                default:
                    // Any other value falls back to AppDirectory.
                    path = System.IO.Path.Combine(AppDirectory, documentPath.GetStringValue());
                    break;
            }

            // Runs on every call and does nothing if the folder exists, so callers can rely on the
            // returned folder being present.
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetAbsolutePath(DocumentPaths documentPath, string fileName)
        {
            // The name is passed through ParseFileName before joining; calling this also creates
            // the folder via GetPath.
            return System.IO.Path.Combine(GetPath(documentPath), fileName.ParseFileName());
        }

        public string CreateFile(byte[] data, DocumentPaths documentPath, string filename)
        {
            var filePath = GetAbsolutePath(documentPath, filename);

            // No CreateDirectory call is needed here because GetAbsolutePath has already created
            // the folder; SetLength truncates any longer old content.
            using (var fileStream = new FileStream(filePath, FileMode.OpenOrCreate))
            {
                fileStream.SetLength(data.Length);
                fileStream.Write(data, 0, data.Length);
            }
            return filePath;
        }

        public string CreateFile(string data, DocumentPaths documentPath, string filename)
        {
            var filePath = GetAbsolutePath(documentPath, filename);

            // WriteAllText replaces any existing file content.
            File.WriteAllText(filePath, data);

            return filePath;
        }

        public string MoveFile(DocumentPaths documentPath, DocumentPaths newDocumentPath, string fileName)
        {
            // The source path uses fileName as given, while the destination goes through
            // GetAbsolutePath and ParseFileName.
            return MoveFile(System.IO.Path.Combine(GetPath(documentPath), fileName), newDocumentPath, fileName);
        }

        public string MoveFile(string filePath, DocumentPaths newDocumentPath, string fileName)
        {
            var newFilePath = GetAbsolutePath(newDocumentPath, fileName);
            // File.Move throws if the destination exists, so any existing target is deleted first,
            // making the move an overwrite.
            DeleteFile(newFilePath);
            File.Move(filePath, newFilePath);
            return newFilePath;
        }

        public string CopyFile(string filePath, DocumentPaths newDocumentPath, string fileName)
        {
            var newFilePath = GetAbsolutePath(newDocumentPath, fileName);
            // Deleting first lets File.Copy, which does not overwrite here, replace an existing
            // target.
            DeleteFile(newFilePath);
            File.Copy(filePath, newFilePath);
            return newFilePath;
        }

        public string GetPathToStore(string path)
        {
            // Paths are stored and returned unchanged on Android; GetAbsolutePathStored is the
            // matching identity.
            return path;
        }

        public string GetAbsolutePathStored(string path)
        {
            return path;
        }

        public DateTime? GetFileLastModifiedDate(string path)
        {
            if (File.Exists(path))
            {
                // Local write time is converted to UTC; null means the file is missing.
                return File.GetLastWriteTime(path).ToUniversalTime();
            }
            return null;
        }
        /// <summary>
        /// Removes the directory itself along with everything under it, not only its files.
        /// </summary>
        public void DeleteFiles(string directoryPath) => Directory.Delete(directoryPath, true);
        public string[] GetFilesInDirectory(string directoryPath) => Directory.GetFiles(directoryPath);

        public string[] GetFilesDir(string path) => Directory.GetFiles(path);

        public long FileLength(string filePath)
        {
            // FileInfo.Length throws if the file does not exist, unlike ReadFile, which returns
            // null.
            var file = new FileInfo(filePath);
            return file.Length;
        }

        public void AppendAllLinesToFile(string filePath, List<string> lines)
        {
            // Creates the file if it is missing.
            File.AppendAllLines(filePath, lines);
        }

        public void MoveFile(string filePath, string newFilePath)
        {
          // Same delete-then-move overwrite rule as the DocumentPaths overload, but with no folder
          // mapping or creation.
          DeleteFile(newFilePath);
            File.Move(filePath, newFilePath);
        }

        public void CopyFile(string filePath, string newFilePath)
        {
          DeleteFile(newFilePath);
          File.Copy(filePath, newFilePath);
        }

        public bool IsFileProtected(string filePath, out string error)
        {
          // File protection levels are not handled on Android, so both protection methods report
          // false with an empty error.
          error = string.Empty;
          return false;
        }

        public bool ChangeFileProtectionLevelToDefault(string filePath, out string error)
        {
          error = string.Empty;            
          return false;
        }
      
        /// <summary>
        /// Includes the leading dot, e.g. "report.pdf" gives ".pdf"; a name without an extension
        /// gives an empty string.
        /// </summary>
        public string GetFileExtension(string filePath) => Path.GetExtension(filePath);
    }
}
