/*
 * Asynchronously generates thumbnail bytes for a file at a requested width and height.
 */
using System.Threading.Tasks;

namespace Mobile.Core.Utilities;

public interface IThumbnailService
{
    Task<byte[]> GenerateThumbnailAsync(string filePath, float width, float height);
}
