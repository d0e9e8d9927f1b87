/*
 * Supplies integer resource ids for an action sheet's layout, its background and alert background
 * drawables, and a padding dimension.
 */
using Android.Content;

namespace Mobile.Core.Common.Droid.Services.ActionSheet.Configuration
{
    public interface IActionSheetConfiguration
    {
        int ActionSheetResourceId { get; }

        int BackgroundDrawableId { get; }

        int PaddingOffsetDimensionId { get; }

        int AlertBackgroundDrawableId { get; }
    }
}
