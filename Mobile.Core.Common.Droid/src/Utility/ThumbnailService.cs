/*
 * Produces PNG thumbnail bytes for image, video and PDF files, choosing a creator by file
 * extension. Missing files are logged and raise FileNotFoundException. Unsupported extensions, and
 * creators that return null, yield a null result. Logger and PathUtility are injected in the
 * constructor from the current container.
 */
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Util;
using Mobile.Core.Utilities;
using TinyIoC;
using File = Java.IO.File;
using Path = System.IO.Path;
namespace Mobile.Core.Common.Droid.Utility;

public class ThumbnailService : IThumbnailService
{
    [Inject]
    public ILogger Logger { get; set; }

    [Inject]
    public PathUtility PathUtility { get; set; }
    public ThumbnailService()
    {
        TinyIoCContainer.Current.BuildUp(this);
    }

    public virtual Task<byte[]> GenerateThumbnailAsync(string filePath, float width, float height)
    {
        if (
            filePath.IsEmpty() ||
            !PathUtility.FileExists(filePath)
            )
        {
            Logger.Error("File Not found " + filePath);
            throw new FileNotFoundException();
        }

        // The extension is lower-cased so ".JPG" and ".jpg" take the same branch.
        string extension = Path.GetExtension(filePath).ToLower();
        Bitmap bitmap;

        switch (extension)
        {
            case ".jpg":
            case ".png":
            case ".jpeg":
                // Float sizes are truncated; for example, 120.9 becomes 120.
                bitmap = CreateImageThumbnail(filePath, (int)width, (int)height);
                break;
            case ".mp4":
            case ".avi":
            case ".mov":
                bitmap = CreateVideoThumbnail(filePath, (int)width, (int)height);
                break;
            case ".pdf":
                bitmap = CreatePdfPreviewThumbnail(filePath, (int)width, (int)height);
                break;
            default:
                bitmap = null;
                break;
        }

        // Return the thumbnail, or null if no thumbnail was created
        return Task.FromResult(bitmap != null ? bitmap.ToBytes(Bitmap.CompressFormat.Png, 100) : null);
    }

    protected Bitmap CreateImageThumbnail(string filePath, int width, int height)
    {
        Bitmap finalBitmap;

        // Up to Android 9 the mini thumbnail kind is used and width and height are ignored; later
        // versions request the given size.
        if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
        {
            finalBitmap = ThumbnailUtils.CreateImageThumbnail(filePath, ThumbnailKind.MiniKind);
        }
        else
        {
            finalBitmap = ThumbnailUtils.CreateImageThumbnail(new File(filePath), new Size(width, height), null);
        }

        return finalBitmap;
    }

    protected Bitmap CreateVideoThumbnail(string filePath, int width, int height)
    {
        Bitmap finalBitmap;
        // Uses the same version split as images: the mini kind up to Android 9, the requested size
        // afterwards.
        if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
        {
            finalBitmap = ThumbnailUtils.CreateVideoThumbnail(filePath, ThumbnailKind.MiniKind);
        }
        else

        {
            finalBitmap = ThumbnailUtils.CreateVideoThumbnail(new File(filePath), new Size(width, height), null);
        }

        return finalBitmap;
    }

    /// <summary>
    /// Renders only the first page, scaled to fill a bitmap of exactly width by height, so pages
    /// with another aspect ratio are stretched.
    /// </summary>
    protected Bitmap CreatePdfPreviewThumbnail(string filePath, int width, int height)
    {
        using var parcelFileDescriptor = ParcelFileDescriptor.Open(new File(filePath), ParcelFileMode.ReadOnly);
        if (parcelFileDescriptor == null)
        {
            return null; // Failed to open file
        }

        var pdfRenderer = new global::Android.Graphics.Pdf.PdfRenderer(parcelFileDescriptor);
        var page = pdfRenderer.OpenPage(0);
        var bitmap = global::Android.Graphics.Bitmap.CreateBitmap(width, height, global::Android.Graphics.Bitmap.Config.Argb8888);
        page.Render(bitmap, null, null, global::Android.Graphics.Pdf.PdfRenderMode.ForDisplay);
        page.Close();
        pdfRenderer.Close();

        return bitmap;
    }
}
