/*
 * Decodes signature bytes into a Bitmap for one-way display.
 */
using Android.Graphics;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using System;

namespace Veltenex.Mobile.Droid.Converters
{
    public class SignatureBytesToBitmapConverter : BaseBindingConverter<byte[], Bitmap>
    {
        public override Bitmap Convert(byte[] value, object parameter)
        {
            // The whole array is decoded, so value must not be null. BitmapFactory returns null
            // for bytes it cannot read as an image.
            return BitmapFactory.DecodeByteArray(value, 0, value.Length);
        }

        public override byte[] ConvertBack(Bitmap value, object parameter)
        {
            throw new NotImplementedException();
        }
    }
}
