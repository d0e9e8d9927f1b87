/*
 * Tracks an axis-aligned rectangle around touch points: ResetBounds collapses it onto a single
 * point and UpdateBounds widens it to take in each later point.
 */
namespace Mobile.Core.Utilities.SignaturePad.Base
{
    public class InkPresenterBase
    {
        public const float MinimumPointDistance = 2.0f;

        public float dirtyRectLeft, dirtyRectTop, dirtyRectRight, dirtyRectBottom;

        public InkPresenterBase()
        {

        }

        public void UpdateBounds(float touchX, float touchY)
        {
            // Else-if is enough only while left ≤ right and top ≤ bottom, which ResetBounds sets
            // up; the fields start at 0, so without a reset the rectangle also takes in the
            // origin.
            if (touchX < dirtyRectLeft)
                dirtyRectLeft = touchX;
            else if (touchX > dirtyRectRight)
                dirtyRectRight = touchX;

            if (touchY < dirtyRectTop)
                dirtyRectTop = touchY;
            else if (touchY > dirtyRectBottom)
                dirtyRectBottom = touchY;
        }

        public void ResetBounds(float touchX, float touchY)
        {
            dirtyRectLeft = touchX;
            dirtyRectRight = touchX;
            dirtyRectTop = touchY;
            dirtyRectBottom = touchY;
        }
    }
}
