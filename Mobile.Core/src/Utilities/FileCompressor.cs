using System.IO;
using System.Threading.Tasks;
using TinyIoC;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Shrinks a file before upload: images are resized with SkiaSharp, videos go through the
    /// platform IVideoCompressor, other files come back as they are.
    /// </summary>
    public class FileCompressor
    {
        [Inject]
        public IVideoCompressor VideoCompressor { get; set; }

        public FileCompressor()
        {
            TinyIoCContainer.Current.BuildUp(this);
        }

        public async Task<byte[]> CompressFile(string filePath)
        {
            switch (Path.GetExtension(filePath).GetFileDocumentTypeByExtension(out _))
            {
                case CoreMediaDocumentType.Image:
                    return ImageCompressionUtil.ResizeWithSkiaSharp(await File.ReadAllBytesAsync(filePath));
                case CoreMediaDocumentType.Video:
                    return await VideoCompressor.CompressVideoAsync(filePath);
                default:
                    return await File.ReadAllBytesAsync(filePath);
            }
        }
    }
}
