/*
 * Loads an image file by path into an ImageView, decoding it at full size.
 */
using System.IO;
using Android.Graphics;
using Android.Widget;
using Java.IO;
using File = Java.IO.File;
using FileStream = System.IO.FileStream;

namespace Veltenex.Mobile.Droid.Extensions;

public static class ImageViewExtensions
{
    public static void SetImageBitmap(this ImageView imageView,
        string filePathFrom)
    {
        var file = new File(filePathFrom);

        // DecodeFile returns null if the file cannot be decoded, and setting null clears the
        // image.
        var bitmap = BitmapFactory.DecodeFile(file.AbsolutePath);
        imageView.SetImageBitmap(bitmap);
    }
}
