/*
 * Turns a document type into a thumbnail bitmap for binding, where the converter parameter is the
 * file path. JPEG, PNG and HEIC files get a preview from the resolved thumbnail service, with a
 * type icon as the fallback if that fails. Other types go straight to an icon.
 * ConvertDrawableResToBitmap renders the icons, and its output size depends on the kind of
 * drawable. Converting back throws.
 */
using System;
using Veltenex.Mobile.Core.Extensions;
using Mobile.Core.Common.Droid;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Mobile.Core.Utilities;
using TinyIoC;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content.Resources;
using Microsoft.Maui.ApplicationModel;

namespace Veltenex.Mobile.Droid.Converters;

public class DocumentTypeToThumbnailConverter : BaseBindingConverter<CoreMediaDocumentType, Bitmap, string>
{
    private const int ThumbnailSize = 48;

    private IThumbnailService ThumbnailService { get; }

    public DocumentTypeToThumbnailConverter()
    {
        // Resolved once per instance from the global container, so the service must be registered
        // before the converter is created.
        ThumbnailService = TinyIoCContainer.Current.Resolve<IThumbnailService>();
    }

    public override Bitmap Convert(CoreMediaDocumentType value, string parameter)
    {
        return value switch
        {
            CoreMediaDocumentType.Jpeg or CoreMediaDocumentType.Png or CoreMediaDocumentType.Heic => CreateThumbnailBitmap(value, parameter),
            CoreMediaDocumentType.Image => ConvertDrawableResToBitmap(Resource.Drawable.ic_format_image, ThumbnailSize, ThumbnailSize),
            CoreMediaDocumentType.Pdf => ConvertDrawableResToBitmap(Resource.Drawable.ic_stats, ThumbnailSize, ThumbnailSize),
            _ => ConvertDrawableResToBitmap(Resource.Drawable.ic_stats, ThumbnailSize, ThumbnailSize)
        };
    }

    public override CoreMediaDocumentType ConvertBack(Bitmap value, string parameter)
    {
        throw new NotImplementedException();
    }

    private Bitmap CreateThumbnailBitmap(CoreMediaDocumentType documentType, string filePath)
    {
        Bitmap bitmapSource;

        try
        {
            // Blocks until the async task finishes; any exception from generation or ToBitmap is
            // swallowed and handled like a missing thumbnail.
            bitmapSource = ThumbnailService.GenerateThumbnailAsync(filePath, ThumbnailSize, ThumbnailSize).GetAwaiter().GetResult().ToBitmap();
        }
        catch (Exception)
        {
            bitmapSource = null;
        }

        if (bitmapSource == null)
        {
            // Fallback icons: JPEG gets the image icon, while PNG and HEIC get the brush icon.
            var iconRes = documentType switch
            {
                CoreMediaDocumentType.Jpeg => Resource.Drawable.ic_image,
                CoreMediaDocumentType.Png or CoreMediaDocumentType.Heic => Resource.Drawable.ic_brush,
                _ => Resource.Drawable.ic_brush
            };

            bitmapSource = ConvertDrawableResToBitmap(iconRes, ThumbnailSize, ThumbnailSize);
        }

        return bitmapSource;
    }

    private static Bitmap ConvertDrawableResToBitmap(int resId, int width, int height)
    {
        var context = Platform.AppContext;
        var drawable = context.Resources?.GetDrawable(resId, context.Theme);

        // A bitmap drawable's own bitmap is returned as is, so the requested width and height are
        // ignored.
        if (drawable is BitmapDrawable bitmapDrawable)
        {
            return bitmapDrawable.Bitmap;
        }

        if (drawable is GradientDrawable gradientDrawable)
        {
            // Bounds use the shape's intrinsic size if it has one, otherwise the requested size;
            // e.g. a shape with no intrinsic size fills the whole 48x48 bitmap.
            var intrinsicWidth = gradientDrawable.IntrinsicWidth > 0 ? gradientDrawable.IntrinsicWidth : width;
            var intrinsicHeight = gradientDrawable.IntrinsicHeight > 0 ? gradientDrawable.IntrinsicHeight : height;

            var bmpCircle = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bmpCircle);
            gradientDrawable.SetBounds(0, 0, intrinsicWidth, intrinsicHeight);
            gradientDrawable.SetStroke(1, Color.Black);
            gradientDrawable.SetFilterBitmap(true);
            gradientDrawable.Draw(canvas);
            return bmpCircle;
        }

        // Any other drawable, such as a vector, is drawn at its intrinsic size, again ignoring
        // width and height.
        var bmp = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888);
        var canvasDw = new Canvas(bmp);
        drawable.SetBounds(0, 0, canvasDw.Width, canvasDw.Height);
        drawable.Draw(canvasDw);
        return bmp;
    }
}
