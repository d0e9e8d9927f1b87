/*
 * Adds GetSize helpers that copy an Android Bitmap's or View's pixel width and height into a
 * System.Drawing SizeF.
 */
using System.Drawing;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;

namespace Mobile.Core.Common.Droid.Services.SignaturePad.Utils
{
    static class Extensions
    {
        public static SizeF GetSize(this Bitmap image) =>
            new(image.Width, image.Height);

        public static SizeF GetSize(this View view) =>
            new(view.Width, view.Height);
    }
}
