/*
 * Spaces items in a list backed by HomeItemsAdapter: section items get their own bottom gap, other
 * items get the regular gap, every item gets equal side padding, and only the first item gets a
 * top gap.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Droid.Adapters;

namespace Veltenex.Mobile.Droid.Decorations;

public class SpacesPendingItemDecoration : RecyclerView.ItemDecoration
{
    private readonly int verticalSectionPadding;
    private readonly int verticalRegularItemPadding;
    private readonly int horizontalPadding;

    public SpacesPendingItemDecoration(int verticalSectionPadding, int verticalRegularItemPadding, int horizontalPadding)
    {
        this.verticalSectionPadding = verticalSectionPadding;
        this.verticalRegularItemPadding = verticalRegularItemPadding;
        this.horizontalPadding = horizontalPadding;
    }

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        var index = parent.GetChildAdapterPosition(view);
        // With any other adapter viewType is null, so every item gets the regular bottom gap.
        var viewType = (parent.GetAdapter() as HomeItemsAdapter)?.GetItemViewType(index);

        // E.g. with section 16 and regular 8, each section row has 16 below it and every other row
        // has 8.
        outRect.Bottom = viewType == (int)HomeItemViewType.Section
            ? verticalSectionPadding
            : verticalRegularItemPadding;

        outRect.Left = horizontalPadding;
        outRect.Right = horizontalPadding;

        // Add top margin only for the first item to avoid double space between items
        if (index == 0)
        {
            outRect.Top = verticalRegularItemPadding;
        }
    }
}
