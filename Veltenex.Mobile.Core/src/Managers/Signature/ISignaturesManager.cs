/*
 * Handles order signatures: listing them and their types, saving one as image bytes with its drawn
 * points, and loading one's bytes by id.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.Signature;

public interface ISignaturesManager
{
    Task<IEnumerable<Entities.Signature>> GetOrderSignatures(Guid orderId);
    Task<SignatureType[]> GetSignatureTypes();
    Task SaveNewSignature(Guid orderId, SignatureType selectedType, string author, byte[] signature, System.Drawing.Point[] dataPoints);
    Task<byte[]> LoadSignature(Guid orderId, Guid signatureId);
}
