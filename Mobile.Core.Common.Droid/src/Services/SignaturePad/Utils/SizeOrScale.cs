/*
 * Holds a resize target as two floats whose meaning depends on Type: either an absolute width and
 * height, or per-axis scale factors. GetScale and GetSize turn either form into the other against
 * a given source size. Implicit conversions let a plain float act as a uniform scale and a SizeF
 * act as a fixed size.
 */
using System.Drawing;
using Android.Graphics;
using Android.Views;
using Mobile.Core.Utilities.SignaturePad.Utils;

namespace Mobile.Core.Common.Droid.Services.SignaturePad.Utils
{
    public struct SizeOrScale
    {
        public SizeOrScale(float xy, SizeOrScaleType type)
        {
            X = xy;
            Y = xy;
            Type = type;
            // Constructors without a keepAspectRatio argument set it to true.
            KeepAspectRatio = true;
        }

        public SizeOrScale(float xy, SizeOrScaleType type, bool keepAspectRatio)
        {
            X = xy;
            Y = xy;
            Type = type;
            KeepAspectRatio = keepAspectRatio;
        }

        public SizeOrScale(SizeF size, SizeOrScaleType type)
        {
            X = size.Width;
            Y = size.Height;
            Type = type;
            KeepAspectRatio = true;
        }

        public SizeOrScale(SizeF size, SizeOrScaleType type, bool keepAspectRatio)
        {
            X = size.Width;
            Y = size.Height;
            Type = type;
            KeepAspectRatio = keepAspectRatio;
        }

        public SizeOrScale(float x, float y, SizeOrScaleType type)
        {
            X = x;
            Y = y;
            Type = type;
            KeepAspectRatio = true;
        }

        public SizeOrScale(float x, float y, SizeOrScaleType type, bool keepAspectRatio)
        {
            X = x;
            Y = y;
            Type = type;
            KeepAspectRatio = keepAspectRatio;
        }

        public float X {get;set; }
        public float Y { get; set; }
        public SizeOrScaleType Type { get; set; }
        public bool KeepAspectRatio { get; set; }

        /// <summary>
        /// A zero or negative component counts as invalid, and so does the default all-zero struct.
        /// </summary>
        public bool IsValid => X > 0 && Y > 0;

        /// <summary>
        /// For Size, divides the target by the source: a 200x100 target over a 400x400 source gives
        /// 0.5 x 0.25. A zero source dimension yields infinity or NaN under float division.
        /// </summary>
        public SizeF GetScale(float width, float height)
        {
            if (Type == SizeOrScaleType.Scale)
                return new SizeF(X, Y);
            else
                return new SizeF(X / width, Y / height);
        }

        /// <summary>
        /// For Scale, multiplies the source: 0.5 applied to 400x300 gives 200x150. A Size value
        /// returns X and Y unchanged.
        /// </summary>
        public SizeF GetSize(float width, float height)
        {
            if (Type == SizeOrScaleType.Scale)
                return new SizeF(width * X, height * Y);
            else
                return new SizeF(X, Y);
        }

        public static implicit operator SizeOrScale(float scale) =>
            new (scale, SizeOrScaleType.Scale);

        /// <summary>
        /// Goes through the three-argument constructor, so KeepAspectRatio is true.
        /// </summary>
        public static implicit operator SizeOrScale(SizeF size) =>
            new (size.Width, size.Height, SizeOrScaleType.Size);
    }
}
