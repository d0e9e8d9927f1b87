/*
 * Draws one circle with the supplied Paint, sized to the smaller side of the view. The view starts
 * invisible, so whoever owns it decides when it shows.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Math = System.Math;

namespace Mobile.Core.Common.Droid.Views
{
    internal class PulseView : View
    {
        protected float rippleStrokeWidth;
        protected Paint paint;

        public PulseView(Context context, float rippleStrokeWidth, Paint paint) : base(context)
        {
            Visibility = ViewStates.Invisible;
            this.rippleStrokeWidth = rippleStrokeWidth;
            this.paint = paint;
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Integer division applies: a 101x80 view gives a radius of 40 centred at (40,40). The
            // drawn radius is reduced by the stroke width so the ring stays inside the view.
            var radius = Math.Min(Width, Height) / 2;
            canvas.DrawCircle(radius, radius, radius - rippleStrokeWidth, paint);
        }
    }
}
