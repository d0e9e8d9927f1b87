/*
 * Entity pairing an Id with a signature image stored as Base64 text.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.Signature
{
    public class SignatureImageData : VeltenexBusinessEntityBase
    {
        public string ImageBase64 { get; set; }
    }
}
