/*
 * Spaces list items evenly: every item gets equal side padding and a bottom gap, and only the
 * first item gets a top gap.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Veltenex.Mobile.Droid.Decorations;

public class SpacesItemDecoration : RecyclerView.ItemDecoration
{
    private readonly int verticalPadding;
    private readonly int horizontalPadding;

    public SpacesItemDecoration(int verticalPadding, int horizontalPadding)
    {
        this.verticalPadding = verticalPadding;
        this.horizontalPadding = horizontalPadding;
    }

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        outRect.Left = horizontalPadding;
        outRect.Right = horizontalPadding;
        // With verticalPadding 8, the first item has 8 above and 8 below it and each later item
        // has 8 below, so every gap is 8.
        outRect.Bottom = verticalPadding;

        // Add top margin only for the first item to avoid double space between items
        if (parent.GetChildAdapterPosition(view) == 0)
        {
            outRect.Top = verticalPadding;
        }
    }
}
