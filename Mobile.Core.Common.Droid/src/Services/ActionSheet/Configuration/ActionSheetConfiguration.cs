/*
 * Default resource ids for the action sheets' layout, backgrounds and padding. The members are
 * virtual, so a subclass registered in the container can replace any of them.
 */
#pragma warning disable
namespace Mobile.Core.Common.Droid.Services.ActionSheet.Configuration
{
	public class ActionSheetConfiguration : IActionSheetConfiguration
	{
		public virtual int BackgroundDrawableId => Resource.Drawable.action_sheet_bg;
		public virtual int PaddingOffsetDimensionId => Resource.Dimension.offset_10;
		public virtual int ActionSheetResourceId => Resource.Layout.fragment_action_sheet;
		public virtual int AlertBackgroundDrawableId => Resource.Drawable.alert_sheet_bg;
	}
}
