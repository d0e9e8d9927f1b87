/*
 * Stores and fetches work-order signatures. The signature record lives on the order, while the
 * image bytes are kept separately as Base64 in a SignatureImageData row that shares the
 * signature's Id. Saving writes the image row, then the order, then uploads to the server. Loading
 * reads the local image row first and falls back to the server only on a miss, caching what it
 * gets. Signature types come from the lookup manager.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Signature
{
    public class SignaturesManager : SMBaseManager, ISignaturesManager
    {
        [Inject]
        public IWorkOrderManager WorkOrderManager { get; set; }

        [Inject]
        public ILookUpManager LookUpManager { get; set; }

        [Inject]
        public SignatureProxy SignatureProxy { get; set; }

        public async Task<IEnumerable<Entities.Signature>> GetOrderSignatures(Guid orderId)
        {
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order != null)
                return order.Signatures.ToArray();
            return Array.Empty<Entities.Signature>();
        }

        public async Task<SignatureType[]> GetSignatureTypes()
        {
            var signatureTypes = await LookUpManager.GetSignatureTypesAsync();
            return signatureTypes.ToArray();
        }

        /// <summary>
        /// Date is taken in UTC and Time is left null. SigDesc and SigType are copied from the
        /// chosen type, so selectedType must not be null.
        /// </summary>
        public async Task SaveNewSignature(Guid orderId, SignatureType selectedType, string author, byte[] signature, System.Drawing.Point[] dataPoints)
        {
            var id = Guid.NewGuid();
            var newSignature = new Entities.Signature
            {
                Id = id,
                Signer = author,
                Date = DateTime.UtcNow,
                Time = null,
                SigDesc = selectedType.SigDesc,
                SigType = selectedType.SigType
            };

            var base64EncodedSignature = Convert.ToBase64String(signature);
            // The image row is written before the order is looked up, so it stays stored even when
            // the order is not found and the method returns early.
            await DbProxy.SaveWithChildrenAsync(new SignatureImageData()
            {
                Id = id,
                ImageBase64 = base64EncodedSignature
            });

            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order == null)
                return;

            order.Signatures.Add(newSignature);
            // The local save comes before the upload, so the signature is already on the device if
            // UploadSignature throws. dataPoints go only to the server and are not stored locally.
            await DbProxy.SaveWithChildrenAsync(order);
            await SignatureProxy.UploadSignature(orderId, newSignature, dataPoints);
        }

        /// <summary>
        /// On a local hit the bytes are decoded and returned with no network call. On a miss the
        /// server bytes are saved as Base64 under signatureId, so the next call for the same id is
        /// served locally.
        /// </summary>
        public async Task<byte[]> LoadSignature(Guid orderId, Guid signatureId)
        {
            var base64Image = await DbProxy.GetWithChildrenAsync<SignatureImageData>(signatureId);
            if (base64Image != null)
            {
                return Convert.FromBase64String(base64Image.ImageBase64);
            }

            var loadedImage = await SignatureProxy.LoadSignature(signatureId);
            var base64Encoded = Convert.ToBase64String(loadedImage);

            await DbProxy.SaveWithChildrenAsync(new SignatureImageData()
            {
                Id = signatureId,
                ImageBase64 = base64Encoded
            });

            return loadedImage;
        }
    }
}
