/*
 * Draws a divider drawable under each visible RecyclerView child, on top of the item content. The
 * divider is inset from both sides by the list's padding plus an extra padding given to the
 * constructor.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace Mobile.Core.Common.Droid;

public class RecyclerViewItemDecoration : RecyclerView.ItemDecoration
{
    private Drawable _divider;
    private int _padding;

    public RecyclerViewItemDecoration(Android.Content.Context context, int padding = 0)
    {
        _padding = padding;
        _divider = ContextCompat.GetDrawable(context, Resource.Drawable.RecyclerViewItemDecoration);
    }

    public override void OnDrawOver(Canvas canvas, RecyclerView parent, RecyclerView.State state)
    {
        // All rows share the same horizontal bounds. For example, width 1080, list paddings of 16
        // and padding 24 give left 40 and right 1040.
        var left = parent.PaddingLeft + _padding;
        var right = parent.Width - parent.PaddingRight - _padding;

        var childCount = parent.ChildCount;
        for (var i = 0; i < childCount; i++)
        {
            var child = parent.GetChildAt(i);
            var param = (RecyclerView.LayoutParams)child.LayoutParameters;

            // The divider starts just below the child's bottom margin and is as tall as the
            // drawable's intrinsic height.
            var top = child.Bottom + param.BottomMargin;
            var bottom = top + _divider.IntrinsicHeight;

            _divider.SetBounds(left, top, right, bottom);
            _divider.Draw(canvas);
        }
    }
}
