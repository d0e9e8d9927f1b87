/*
 * Enums choosing between size or scale, and PNG or JPEG, for signature images.
 */
namespace Mobile.Core.Utilities.SignaturePad.Utils;

public enum SizeOrScaleType
{
    Size,
    Scale
}

public enum SignatureImageFormat
{
    Png,
    Jpeg
}
