/*
 * A tappable coloured rectangle with a bold white title, drawn into the space a swiped row
 * uncovers. Its width is measured from the title once, at construction. Each Draw remembers the
 * rectangle it used, so Handle can test later touches against it and report Position to the
 * listener.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.Content;

namespace Mobile.Core.Mvvm.Droid.Utils
{
    public class UnderlayButton
    {
        private readonly IUnderlayButtonClickListener clickListener;
        private readonly Context context;
        private readonly float horizontalPadding = 50f;
        private readonly float textSize;
        private readonly string title;
        private readonly int colorRes;
        private RectF clickableRegion;

        /// <summary>
        /// Converts the text size from density-independent units to pixels: 14 at density 2 gives
        /// 28.
        /// </summary>
        private float TextSizeInPixel => textSize * context.Resources.DisplayMetrics.Density;

        public UnderlayButton(Context context, string title, float textSize, int colorRes, int position,
            IUnderlayButtonClickListener clickListener)
        {
            this.context = context;
            this.textSize = textSize;
            this.title = title;
            this.colorRes = colorRes;
            this.clickListener = clickListener;
            Position = position;

            Paint p = new Paint {TextSize = TextSizeInPixel};
            p.SetTypeface(Typeface.DefaultBold);
            p.TextAlign = Paint.Align.Left;
            Rect r = new Rect();
            p.GetTextBounds(title, 0, this.title.Length, r);

            // Title bounds plus 50 pixels of padding on each side: a title 100 pixels wide gives
            // 200.
            IntrinsicWidth = r.Width() + 2.0f * horizontalPadding;
        }

        public float IntrinsicWidth { get; set; }
        public int Position { get; set; }

        public void Draw(Canvas canvas, RectF rect)
        {
            Paint p = new Paint {Color = new Color(ContextCompat.GetColor(context, colorRes))};
            canvas.DrawRect(rect, p);

            p.Color = new Color(ContextCompat.GetColor(context, Android.Resource.Color.White));
            p.TextSize = TextSizeInPixel;

            p.SetTypeface(Typeface.DefaultBold);
            p.TextAlign = Paint.Align.Left;
            Rect r = new Rect();
            p.GetTextBounds(title, 0, title.Length, r);
            // Offset from the rectangle top that centres the text bounds vertically; subtracting
            // r.Bottom accounts for the part of the text below the baseline.
            float y = rect.Height() / 2f + r.Height() / 2 - r.Bottom;
            canvas.DrawText(title, rect.Left + horizontalPadding, rect.Top + y, p);
            // Handle tests touches against the region from the most recent Draw.
            clickableRegion = rect;
        }

        public void Handle(MotionEvent ev)
        {
            if (clickableRegion.Contains(ev.GetX(), ev.GetY()))
                clickListener.OnClick(Position);
        }
    }
}
