/*
 * Coordinates a work order's documents across the local database (IDocumentManager), the device
 * file system and the server (DocumentProxy). Reads join database records with a per-file state:
 * Loaded when the file is on disk, Loading when a download is registered in Downloads, and
 * NotLoaded otherwise. Downloads are shared per order and file name through a concurrent
 * dictionary, so parallel requests await one task, and FileStateChanged reports each finish.
 * Writes go to disk, then the database, then the network, and saves and updates publish
 * OrderDocumentsRefreshMessage on the bus.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Bus;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Document.Database;
using Veltenex.Mobile.Core.Managers.Document.FileSystem;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Document
{
  public class DocumentsFacade : IDocumentsFacade
  {
    [Inject]
    public ILogger Logger { get; set; }

    [Inject]
    public IDocumentManager DatabaseManager { get; set; }

    [Inject]
    public ICoreDocumentFilesystemManager FilesystemManager { get; set; }

    [Inject]
    public DocumentProxy NetworkProxy { get; set; }

    [Inject]
    public BusManager BusManager { get; set; }

    [Inject]
    public WorkOrderProxy WorkOrderProxy { get; set; }
    
    public event EventHandler<DocumentStateChangedEventArgs> FileStateChanged;

    /// <summary>
    /// Maps keys of the form "orderId_fileName" to running download tasks, and DownloadDocument
    /// removes each entry when it finishes.
    /// </summary>
    private readonly ConcurrentDictionary<string, Task> Downloads = new ConcurrentDictionary<string, Task>();
    
    /// <summary>
    /// Used as the suffix in generated names for edited files, and it advances on each
    /// SaveNewDocument.
    /// </summary>
    private int FileCounter = 1;

    public DocumentsFacade()
    {
      // Fills the [Inject] properties from the global container, so those services must be
      // registered before a facade is constructed.
      TinyIoCContainer.Current.BuildUp(this);
    }

    public async Task<IEnumerable<DocumentInfo>> GetOrderDocuments(Guid orderId)
    {
      IEnumerable<Veltenex.Mobile.Core.Entities.Document> orderDocuments = await DatabaseManager.GetOrderDocuments(orderId);
      
      var result = new List<DocumentInfo>();

      foreach (Veltenex.Mobile.Core.Entities.Document dbDocument in orderDocuments)
      {
        (DocumentLoadingState loadingState, string localFilePath) = GetCurrentDocumentState(orderId, dbDocument.FileName);
        
        result.Add(new DocumentInfo(orderId, dbDocument, loadingState, localFilePath));
      }

      return result;
    }

    public async Task<DocumentInfo> GetOrderDocument(Guid orderId, string fileName)
    {
      Veltenex.Mobile.Core.Entities.Document dbDocument = await DatabaseManager.GetOrderDocument(orderId, fileName);
      
      (DocumentLoadingState loadingState, string localFilePath) = GetCurrentDocumentState(orderId, dbDocument.FileName);

      return new DocumentInfo(orderId, dbDocument, loadingState, localFilePath);
    }

    private (DocumentLoadingState state, string filePath) GetCurrentDocumentState(Guid orderId, string fileName)
    {
      // The disk check comes first, so a saved file reports Loaded even while its download entry
      // is still present.
      if (FilesystemManager.CheckIfDocumentExist(orderId, fileName))
      {
        return (DocumentLoadingState.Loaded, FilesystemManager.GetFileFullPath(orderId, fileName));
      }

      if (Downloads.ContainsKey(GetCompositeKey(orderId, fileName)))
      {
        return (DocumentLoadingState.Loading, null);
      }

      return (DocumentLoadingState.NotLoaded, null);
    }

    public async Task StartLoadingDocument(Guid orderId, string fileName)
    {
      Veltenex.Mobile.Core.Entities.Document dbDocument = await DatabaseManager.GetOrderDocument(orderId, fileName);

      var key = GetCompositeKey(orderId, fileName);

      // When a download is already registered, this call waits on it instead of starting another.
      if (Downloads.ContainsKey(key))
      {
        if (Downloads.TryGetValue(key, out Task task))
        {
          await task;
        }
      }
      else
      {
        var cts = new CancellationTokenSource();

        // The download starts before it is registered, and if another caller registers first, this
        // one is told to cancel below.
        var loadingTask = Task.Run(() => DownloadDocument(orderId, dbDocument, cts.Token), cts.Token);

        // TryAdd settles the race between two callers that both missed the ContainsKey check, and
        // only the winner awaits its own task.
        if (Downloads.TryAdd(key,loadingTask))
        {
          await loadingTask;
        }
        else
        {
          // Signals cancellation to the task that lost, then waits on the registered task instead.
          cts.Cancel();
          
          if (Downloads.TryGetValue(key, out Task task))
          {
            await task;
          }
        }
      }

      // Raised after the wait ends, always without an error flag, in addition to the event that
      // DownloadDocument raises.
      FileStateChanged?.Invoke(this, new DocumentStateChangedEventArgs(orderId, dbDocument.FileName, false));
    }

    public Task<IEnumerable<DocumentType>> GetDocumentTypes(Guid orderId)
    {
      return DatabaseManager.GetDocumentTypes(orderId);
    }

    public bool CheckIfFileCanBeUploaded(string fullPath, out string errorMessage)
    {
      CoreFileValidationData fileValidationData = FilesystemManager.GetFileValidationData(fullPath);

      if (fileValidationData == null)
      {
        errorMessage = "File does not exist";

        return false;
      }

      // Videos and photos have separate limits in Constants. The limit is converted by 1024 ×
      // 1024, so a 10 MB limit becomes 10,485,760 bytes.
      int maxFileSizeInMb = fileValidationData.IsVideo ? Constants.VideoFileMaxSizeInMegabytes : Constants.PhotoFileMaxSizeInMegabytes;

      long maxSizeInBytes = maxFileSizeInMb * 1024 * 1024;

      if (fileValidationData.FileSizeBytes > maxSizeInBytes)
      {
        // The message pattern takes the limit and the unit text.
        errorMessage = string.Format(AppStrings.FileSizeValidationMessagePattern, maxFileSizeInMb, "MB");

        return false;
      }

      errorMessage = null;

      return true;
    }

    #region Save new document

    public async Task SaveNewDocument(Guid orderId, string localTempPath, string name, DocumentType type, Guid? linkedSystem)
    {
      // Advanced before the work runs, so a later PrepareDocumentForEditing without
      // keepOriginalName produces a different name.
      FileCounter++;

      await Task.Run(async () =>
      {
        // copy new file to order folder
        string newFilePath = FilesystemManager.SaveNewFileToOrderDocuments(orderId, localTempPath, name);

        // A new random Doclink is created for the link, and no sublink is stored when linkedSystem
        // is null.
        DocumentSublink sublink = linkedSystem.HasValue ? new DocumentSublink { Sublink = linkedSystem.Value, Doclink = Guid.NewGuid() } : null;
        
        // save in database
        CoreFileValidationData fileValidationData = FilesystemManager.GetFileValidationData(newFilePath);
        
        // The size is read from the copied file, so the stored size matches the file in the order
        // folder.
        Veltenex.Mobile.Core.Entities.Document newDocument = await DatabaseManager.SaveNewDocument(orderId, name, type, fileValidationData.FileSizeBytes, sublink);
        
        if (newDocument == null)
        {
          Logger.Warn($"Cannot create document - order with id {orderId} does not exit");
          
          // Returning from the lambda still lets the refresh message below be published.
          return;
        }

        // save in network
        byte[] fileData = FilesystemManager.ReadFileAsData(newFilePath);
        
        // The whole file is read into memory and sent along with the saved record.
        await NetworkProxy.SaveNewDocument(orderId, newDocument, fileData);
      });

      // Published after the background work finishes, so listeners reload a list that already
      // contains the new document.
      BusManager.Publish(new OrderDocumentsRefreshMessage(this));
    }

    #endregion
    
    #region Edit existing document

    public async Task UpdateExistingDocument(Guid orderId, DocumentInfo documentToChange, string newName,
      DocumentType newType, LinkedSystemParameter newLinkedSystem)
    {
      await Task.Run(async () =>
      {
        // Captured before any change because the file system and database lookups both use the old
        // name.
        string oldName = documentToChange.Name;
        
        // Rename file
        if (!oldName.Equals(newName, StringComparison.InvariantCultureIgnoreCase))
        {
          // The rename is skipped when only letter case differs, which matches the
          // case-insensitive name comparisons in the database manager.
          FilesystemManager.RenameExistingDocument(orderId, oldName, newName);
        }
      
        // update database
        await DatabaseManager.UpdateExistingDocument(orderId, oldName, newName, newType, newLinkedSystem);
      
        // update network
        await NetworkProxy.UpdateExistingDocument(orderId, documentToChange, newName, newType, newLinkedSystem);
      });

      // Published only after the disk, database and network steps have all finished.
      BusManager.Publish(new OrderDocumentsRefreshMessage(this));
    }

    #endregion

    #region Delete existing document

    /// <summary>
    /// Deletes in the database first, then the local file on a background thread, then on the
    /// server, and unlike save and update it publishes no refresh message.
    /// </summary>
    public async Task DeleteDocument(Guid orderId, DocumentInfo document)
    {
      // delete in database
      await DatabaseManager.DeleteDocument(orderId, document.Name).ConfigureAwait(false);
      
      // delete local file
      await Task.Run(() =>
      {
        FilesystemManager.DeleteDocument(orderId, document.Name);
      });
      await NetworkProxy.DeleteDocument(orderId, document);
    }

    #endregion

    #region Edit document file

    public async Task<string> PrepareDocumentForEditing(Guid orderId, CoreFileResult fileResult, bool keepOriginalName)
    {
      // A generated name joins today's date as yyyyMMdd with FileCounter padded to two digits, so
      // a counter of 3 gives a name ending in "_03".
      string newFileName = keepOriginalName ? Path.GetFileNameWithoutExtension(fileResult.FileName) : $"{DateTime.Now:yyyyMMdd}_{FileCounter:D2}";
      
      // ClearTempDirectory runs before the copy, so only the latest editing copy stays in the temp
      // folder.
      return await Task.Run(() =>
      {
        // Remove previously edited images
        FilesystemManager.ClearTempDirectory();
        
        // make copy for editing
        return FilesystemManager.CopyFileToTempLocationPreserveExtension(newFileName, fileResult);
      });
    }

    public async Task<string> ReplaceFileInTempDirectory(byte[] data, string originalFileName)
    {
      return await Task.Run(() =>
      {
        // Remove previously edited images
        FilesystemManager.ClearTempDirectory();

        // Clears the temp folder in the same order as PrepareDocumentForEditing, then writes the
        // bytes under the original name with its extension kept.
        return FilesystemManager.CopyFileToTempLocationPreserveExtension(originalFileName, data);
      });
    }

    /// <summary>
    /// Empties the temp folder that holds the editing copies.
    /// </summary>
    public Task CleanupAfterCancelledUpload() => Task.Run(FilesystemManager.ClearTempDirectory);

    #endregion
    
    /// <summary>
    /// Fetches the bytes from the server, writes them to disk and removes the Downloads entry on
    /// both success and failure, so a later request can retry a file that failed. Errors are logged
    /// rather than rethrown and are reported through HasError on FileStateChanged.
    /// </summary>
    private async Task DownloadDocument(Guid orderId, Veltenex.Mobile.Core.Entities.Document document, CancellationToken cancellationToken)
    {
      var hasError = false;

      try
      {
        byte[] data = await NetworkProxy.LoadDocument(orderId, document);

        FilesystemManager.SaveDocument(data, orderId, document.FileName);

        RemoveLoadingTask(orderId, document);
      }
      catch (Exception e)
      {
        hasError = true;
        
        Logger.Warn($"File with name {document.FileName} and order id: {orderId}  failed to load: {e.Message}");
        
        RemoveLoadingTask(orderId, document);
      }
      finally
      {
        // A cancelled run also clears the key, and the finally block raises the event in every
        // case.
        if (cancellationToken.IsCancellationRequested)
        {
          RemoveLoadingTask(orderId, document);
        }

        FileStateChanged?.Invoke(this, new DocumentStateChangedEventArgs(orderId,document.FileName, hasError));
      }
    }

    private void RemoveLoadingTask(Guid orderId, Veltenex.Mobile.Core.Entities.Document document)
    {
      // A missing key is only logged, which happens when the entry was already removed.
      if (!Downloads.TryRemove(GetCompositeKey(orderId, document.FileName), out var unused))
      {
        Logger.Warn("Couldn't delete file loading task from cache.");
      }
    }

    #region Utility methods

    private static string GetCompositeKey(Guid orderId, string fileName)
    {
      // For example, an order id and "a.pdf" give "<guid>_a.pdf". These keys are case-sensitive,
      // unlike the name lookups in the database manager.
      return orderId.ToString()+"_"+fileName;
    }

    #endregion
  }
}
