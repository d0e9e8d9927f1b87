/*
 * Handles the documents attached to an order: loading their content, renaming or retyping them,
 * uploading new ones and deleting them. Only LoadDocument sends at once and returns bytes. Updates
 * and deletes go through QueuePutRequest and QueueDeleteRequest on "mobile/orders/document/". A
 * new upload is queued to "documents/order" as a message carrying key/value properties plus the
 * file bytes. The private parameter classes define the JSON shapes for load, update and delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core;
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Newtonsoft.Json;

using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Document;


namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class DocumentProxy : SMBaseProxy
    {
        const string DocumentLoadEndPoint = "mobile/orders/document/";
        const string DocumentUploadEndPointV2 = "documents/order";

        public async Task<byte[]> LoadDocument(Guid orderId, Document document)
        {
            DocumentParameter documentParameter = new DocumentParameter
            {
                Id = orderId,
                FileName = document.FileName,
                FilePath = document.FilePath
            };

            string url = this.BuildRequestUri(DocumentLoadEndPoint);

            using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url))
            {
                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(documentParameter));
                // This is a binary request, so Content is the raw file bytes rather than text.
                var response = await this.RestClient.RequestBinaryAsync(httpRequest);
                return response.Content;
            }
        }

        public async Task UpdateExistingDocument(Guid orderId, DocumentInfo documentToUpdate, string newName, DocumentType newType, Managers.Document.LinkedSystemParameter linkedSystemParameter)
        {
            string name = documentToUpdate.Name;
            // A rename is sent only when the name really changes, ignoring case. For example,
            // "Invoice.pdf" against "invoice.pdf" gives null, so a change of case alone is never
            // sent.
            var newFileName = name.Equals(newName, StringComparison.InvariantCultureIgnoreCase) ? null : newName;

            Guid? oldTypeId = documentToUpdate.Type?.Id;
            // The new type is sent only when it is non-null and its Id differs from the current
            // type's. When the document has no type yet, any non-null newType is sent.
            var chgType = newType != null && (oldTypeId == null || oldTypeId != newType.Id) ? newType : null;

            UpdateDocumentParameter updateDoc = new UpdateDocumentParameter
            {
                Id = orderId,
                FileName = name,
                NewFileName = newFileName,
                FilePath = documentToUpdate.ExternalFilePath,
                NewDocType = chgType,
            };
            
            // Sublinks are attached only when a linked-system parameter is given, and then as a
            // single-element array.
            if (linkedSystemParameter != null)
            {
                updateDoc.Sublinks = new DocumentSublinkParameter[]
                {
                    new DocumentSublinkParameter
                    {
                        Sublink = linkedSystemParameter.SystemId,
                        Doclink = linkedSystemParameter.Doclink
                    }
                };
            }

            
            await QueuePutRequest(DocumentLoadEndPoint, updateDoc);
        }

        public async Task SaveNewDocument(Guid orderId, Document newDocument, byte[] fileData)
        {
            var type = newDocument.DocType;
            // Doc type fields are flattened into dotted keys. If DocType is null, its four entries
            // are null and are removed by the filter below, leaving fileName, id and possibly
            // sublinks.
            var requestProperties = new Dictionary<string, string>
            {
               {"fileName", newDocument.FileName },
               {"id", orderId.ToString() },
               {"docType.type", type?.Type },
               {"docType.docDesc", type?.DocDesc },
               {"docType.fileNamePrefix", type?.FileNamePrefix },
               {"docType.subFolder",  type?.SubFolder },
            };
            var sublinks = newDocument.Sublinks;
            if (sublinks != null && sublinks.Length > 0)
            {
                // All sublinks travel as one JSON string inside a single property, and only when
                // at least one exists.
                requestProperties.Add("sublinks", JsonConvert.SerializeObject(newDocument.Sublinks));
            }

            //cannot send a null or white space value within the request properties
            var requestCleanProperties = requestProperties.Where(kvp => !string.IsNullOrWhiteSpace(kvp.Value)).ToList();

            string url = this.BuildRequestUri(DocumentUploadEndPointV2);

            // The filtered properties, the file bytes and the file name are all carried in one
            // queued PUT message.
            QueuableHttpMessage requestToQueue = new QueuableHttpMessage(url, HttpMethod.Put, null, null, requestCleanProperties, fileData, newDocument.FileName);

            await PersistentClient.QueueRequestAsync(requestToQueue);
        }

        /// <summary>
        /// Identifies the document by Name and ExternalFilePath, as the update does, and queues a
        /// DELETE to the same path.
        /// </summary>
        public async Task DeleteDocument(Guid orderId, DocumentInfo documentInfo)
        {
            DocumentParameter documentParameter = new DocumentParameter
            {
                Id = orderId,
                FileName = documentInfo.Name,
                FilePath = documentInfo.ExternalFilePath
            };

            await QueueDeleteRequest(DocumentLoadEndPoint, documentParameter);
        }

        /// <summary>
        /// JSON shape shared by load and delete: the order id plus the document's file name and
        /// path.
        /// </summary>
        private class DocumentParameter
        {
            public Guid Id { get; set; }
            public string FileName { get; set; }
            public string FilePath { get; set; }
        }

        private class UpdateDocumentParameter
        {
            public Guid Id { get; set; }
            public string FileName { get; set; }
            public string NewFileName { get; set; }
            public string FilePath { get; set; }
            public DocumentType NewDocType { get; set; }
            public DocumentProxy.DocumentSublinkParameter[] Sublinks { get; set; }
        }


        /// <summary>
        /// Sublink may be null, but Doclink is always serialized as a Guid.
        /// </summary>
        private class DocumentSublinkParameter
        {
            public Guid? Sublink { get; set; }
            public Guid Doclink { get; set; }
        }
    }
}
