/*
 * Reads a VideoMetaData for the video at a file path.
 */
namespace Mobile.Core.Utilities;

public interface IVideoUtility
{
    VideoMetaData GetVideoMetaData(string filePath);
}
