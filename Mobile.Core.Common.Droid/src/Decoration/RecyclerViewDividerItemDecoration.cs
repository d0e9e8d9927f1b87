using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Mobile.Core.Common.Droid.Decoration;

/// <summary>
/// RecyclerViewItemDecoration's divider that can leave out the line below the last item.
/// </summary>
public class RecyclerViewDividerItemDecoration(Context context, int padding, bool hideLastDivider)
    : RecyclerViewItemDecoration(context, padding)
{
    public override void OnDrawOver(Canvas canvas, RecyclerView parent, RecyclerView.State state)
    {
        var last = parent.ChildCount > 0 ? parent.GetChildAt(parent.ChildCount - 1) : null;
        if (!hideLastDivider || last == null)
        {
            base.OnDrawOver(canvas, parent, state);
            return;
        }

        // Dividers are drawn below each child, so clipping at the last child's bottom drops its line.
        canvas.Save();
        canvas.ClipRect(0, 0, parent.Width, last.Bottom);
        base.OnDrawOver(canvas, parent, state);
        canvas.Restore();
    }
}
