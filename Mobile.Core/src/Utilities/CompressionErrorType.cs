/*
 * Compression failure kinds: OversizeError at zero or UnknownError at one.
 */
namespace Mobile.Core.Utilities
{
    public enum CompressionErrorType
    {
        OversizeError = 0,
        UnknownError = 1
    }
}
