/*
 * Reads and edits the documents attached to a work order. Each method loads the order through the
 * injected work order manager, changes its Documents collection in memory and saves the whole
 * order with its children through DbProxy. When the order id is unknown, every method does nothing
 * or returns an empty result or null. Documents are matched by file name with case ignored, so the
 * name acts as the key within one order. Sublink edits go through GetNewSublinks, which adds,
 * retargets or removes one link per Doclink.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Document.Database
{
  public class DocumentManager : SMBaseManager, Document.Database.IDocumentManager
  {
    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    public async Task<IEnumerable<Veltenex.Mobile.Core.Entities.Document>> GetOrderDocuments(Guid orderId)
    {
      // Starts empty so that callers get an empty sequence, not null, when the order is not found.
      Veltenex.Mobile.Core.Entities.Document[] result = Array.Empty<Veltenex.Mobile.Core.Entities.Document>();
      
      Veltenex.Mobile.Core.Entities.WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(orderId);

      if (order != null)
      {
        // ToArray makes a new array, so the returned result does not follow later changes to the
        // order's list.
        result = order.Documents.ToArray();
      }

      return result;
    }

    public async Task<Veltenex.Mobile.Core.Entities.Document> GetOrderDocument(Guid orderId, string fileName)
    {
      Veltenex.Mobile.Core.Entities.WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(orderId).ConfigureAwait(false);

      // Returns null both when the order is missing and when no name matches, and the first
      // case-insensitive match wins.
      return order?.Documents.FirstOrDefault(document => document.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
    }

    public async Task<IEnumerable<DocumentType>> GetDocumentTypes(Guid orderId)
    {
      var result = new List<DocumentType>();
      
      Veltenex.Mobile.Core.Entities.WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(orderId);

      if (order != null)
      {
        // Loads every document type and then keeps those whose quote flag matches the order's, so
        // quote orders and other orders get separate type lists.
        IEnumerable<DocumentType> allTypes = await DbProxy.AllWithChildrenAsync<DocumentType>();

        result = allTypes.Where(el => el.GetIsQuote() == order.IsQuote).ToList();
      }

      return result;
    }

    public async Task UpdateExistingDocument(Guid orderId, string oldName, string newName, DocumentType newType, LinkedSystemParameter linkedSystemChange)
    {
      Veltenex.Mobile.Core.Entities.WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(orderId);

      if (order == null)
      {
        return;
      }

      Veltenex.Mobile.Core.Entities.Document existingDocument = order.Documents.FirstOrDefault(document => document.FileName.Equals(oldName, StringComparison.InvariantCultureIgnoreCase));

      if (existingDocument == null)
      {
        return;
      }

      // The name and type are overwritten before the save, and the file on disk is not touched
      // here.
      existingDocument.FileName = newName;
      existingDocument.DocType = newType;
      // A null change leaves the existing sublinks as they are.
      if (linkedSystemChange != null)
      {
        existingDocument.Sublinks = GetNewSublinks(existingDocument.Sublinks, linkedSystemChange);
      }

      // Saving the whole order with its children is what stores the edited document.
      await DbProxy.SaveWithChildrenAsync(order);
    }

    /// <summary>
    /// Applies one linked-system change keyed by Doclink. An existing link with a SystemId gets its
    /// Sublink replaced in place. An existing link without a SystemId is removed. A new Doclink
    /// with a SystemId is appended, and a new Doclink without one changes nothing. For example,
    /// from {A→S1, B→S2}, the change (B, null) gives {A→S1} and the change (C, S3) gives {A→S1,
    /// B→S2, C→S3}.
    /// </summary>
    private static DocumentSublink[] GetNewSublinks(DocumentSublink[] existingSublinks, LinkedSystemParameter linkedSystemChange)
    {
      DocumentSublink existingSublink = existingSublinks.FirstOrDefault(el => el.Doclink == linkedSystemChange.Doclink);

      if (existingSublink != null)
      {
        if (linkedSystemChange.SystemId.HasValue)
        {
          // Changes the matched element in place, so the same array can be returned.
          existingSublink.Sublink = linkedSystemChange.SystemId.Value;

          return existingSublinks;
        }
        else
        {
          // Removes every entry with this Doclink, not only the first match.
          return existingSublinks.Where(el => el.Doclink != linkedSystemChange.Doclink).ToArray();
        }

      }
      else
      {
          if (linkedSystemChange.SystemId.HasValue)
          {
              var equipmentList = existingSublinks.ToList();
              
              equipmentList.Add(new DocumentSublink() { Sublink = linkedSystemChange.SystemId.Value, Doclink = linkedSystemChange.Doclink});
              
              return equipmentList.ToArray();
          }
          else
          {
              return existingSublinks;
          }
      }
    }

    #region Save new document
    
    public async Task<Veltenex.Mobile.Core.Entities.Document> SaveNewDocument(Guid orderId, string name, DocumentType type, long size, DocumentSublink linkedSystem)
    {
      Veltenex.Mobile.Core.Entities.WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(orderId);
      
      if (order != null)
      {
        // FilePath starts null, both timestamps use local time, and Path.GetExtension keeps the
        // leading dot, so "report.pdf" gives ".pdf".
        var newDocument = new Veltenex.Mobile.Core.Entities.Document
        {
          FileName = name,
          FilePath = null,
          FileCreated = DateTime.Now,
          LastModified = DateTime.Now,
          Extension = Path.GetExtension(name),
          FileSize = size,
          DocType = type,
          Sublinks = linkedSystem == null ? Array.Empty<DocumentSublink>() : new DocumentSublink[] { linkedSystem},
        };
        
        order.Documents.Add(newDocument);
        
        await DbProxy.SaveWithChildrenAsync(order);
        
        return newDocument;
      }

      // Null tells the caller that the order was not found, and DocumentsFacade.SaveNewDocument
      // checks for it.
      return null;
    }
    
    #endregion

    public async Task DeleteDocument(Guid orderId, string fileName)
    {
      Veltenex.Mobile.Core.Entities.WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(orderId);
      
      if (order != null)
      {
        // Removes every document whose name matches with case ignored, then saves even if none
        // matched.
        order.Documents.RemoveAll(el => el.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
        
        await DbProxy.SaveWithChildrenAsync(order);
      }
    }
  }
}
