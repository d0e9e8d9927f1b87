/*
 * Previews a signature image together with its author and description.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Signatures;

public interface ISignaturePreviewService
{
    void PreviewSignature(string author, string description, byte[] image);
}
