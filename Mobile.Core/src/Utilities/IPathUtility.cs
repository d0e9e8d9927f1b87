/*
 * Declares file system helpers over named base directories. A file is addressed either by raw path
 * or by a DocumentPaths value plus a file name. The DocumentPaths overloads of CreateFile,
 * MoveFile and CopyFile each return a string, while the overloads that take only raw paths return
 * void. Other members read, list, delete, zip and inspect files, and two members handle file
 * protection.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Mobile.Core.Utilities
{
    public interface IPathUtility
    {
        string DocumentsDirectory { get; }

        string PublicDirectory { get; }

        string LibraryDirectory { get; }

        string AppDirectory { get; }

        string OSCacheDirectory { get; }

        void DeleteFile(string filePath);

        /// <summary>
        /// It creates a file based only on the received byte[] and the file path.
        /// </summary>
        void CreateFile(byte[] imageData, string filePath);

        bool FileExists(string path);

        string GetPath(DocumentPaths documentPath);

        string GetAbsolutePath(DocumentPaths documentPath, string fileName);

        string CreateFile(byte[] data, DocumentPaths documentPath, string filename);

        /// <summary>
        /// This overload matches the one above except that it takes the content as a string rather
        /// than as bytes.
        /// </summary>
        string CreateFile(string data, DocumentPaths documentPath, string filename);

        void CreateFile(Stream data, string path);

        string MoveFile(DocumentPaths documentPath, DocumentPaths newDocumentPath, string filename);

        string MoveFile(string filePath, DocumentPaths newDocumentPath, string filename);

        void MoveFile(string filePath, string newFilePath);

        void CopyFile(string filePath, string newFilePath);

        string CopyFile(string filePath, DocumentPaths newDocumentPath, string filename);

        byte[] ReadFile(string filePath);

        /// <summary>
        /// Takes any number of file paths through params and returns a string for the zip.
        /// </summary>
        string CreateZip(string zipName, params string[] filePaths);

        string GetPathToStore(string path);

        string GetAbsolutePathStored(string path);

        DateTime? GetFileLastModifiedDate(string path);

        void DeleteFiles(string directoryPath);

        string[] GetFilesInDirectory(string directoryPath);

        string FilePath(string fileName);

        string[] GetFilesDir(string path);

        long FileLength(string filePath);

        void AppendAllLinesToFile(string filePath, List<string> lines);

        /// <summary>
        /// Both protection methods return a bool and give failure detail through the out error
        /// string.
        /// </summary>
        bool IsFileProtected(string filePath, out string error);

        bool ChangeFileProtectionLevelToDefault(string filePath, out string error);

        string GetFileExtension(string filePath);
    }
}
