/*
 * Contract for getting a video's length in seconds and for attempting a file preview by path.
 */
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    public interface ICoreFileInfoService
    {
        long GetVideoFileLengthSeconds(string filePath);
        Task TryPreviewFile(string filePath);
    }
}
