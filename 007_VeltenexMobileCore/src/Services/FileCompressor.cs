using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.Services;

/// <summary>
/// Shrinks a file picked for upload: videos above the compression threshold go through the
/// platform video compressor, images are resized, other files are read as they are.
/// </summary>
public class FileCompressor
{
    [Inject] public IVideoCompressor VideoCompressor { get; set; }
    [Inject] public IVideoCompressorConstants VideoCompressorConstants { get; set; }
    [Inject] public ICoreDocumentFilesystemManager FilesystemManager { get; set; }
    [Inject] public ILogger Logger { get; set; }

    public FileCompressor() => TinyIoCContainer.Current.BuildUp(this);

    /// <summary>
    /// Returns the file's new content, or null when it could not be compressed.
    /// </summary>
    public async Task<byte[]> CompressFile(string filePath)
    {
        try
        {
            var validationData = FilesystemManager.GetFileValidationData(filePath);
            if (validationData.IsVideo)
            {
                return validationData.FileSizeBytes > VideoCompressorConstants.MinTargetSizeToCompressInMB * 1024L * 1024L
                    ? await VideoCompressor.CompressVideoAsync(filePath)
                    : await File.ReadAllBytesAsync(filePath);
            }

            var data = await File.ReadAllBytesAsync(filePath);
            return MimeTypes.GetMimeType(filePath).StartsWith("image/") ? ImageCompressionUtil.ResizeWithSkiaSharp(data) : data;
        }
        catch (Exception ex)
        {
            Logger.Error($"FileCompressor: {filePath} could not be compressed: {ex.Message}");
            return null;
        }
    }
}
