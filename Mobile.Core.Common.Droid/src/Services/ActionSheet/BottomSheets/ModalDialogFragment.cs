/*
 * Action-sheet list: items queued with AddMenuItem become tappable rows, and views from
 * AddMenuItemView are appended after them. Rows are built only when the view is created, so
 * everything must be added before ShowAsync. Tapping a row stores that item's Action as Result and
 * dismisses the sheet, which completes the awaited task.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Mobile.Core.Utilities.ActionSheet;

#pragma warning disable
namespace Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets
{
    public class ModalDialogFragment<TResult> : BaseModalDialogFragment<TResult>
	{
		private readonly List<ActionSheetItem<TResult>> actionItems = [];
		private readonly List<View> actionItemViews = [];
		private LinearLayout contentView;

		
		public void AddMenuItem(ActionSheetItem<TResult> actionSheetItem)
		{
			actionItems.Add(actionSheetItem);
		}
		
		public void AddMenuItemView(View actionSheetItem)
		{
			actionItemViews.Add(actionSheetItem);
		}

		protected override void SetUpView()
		{
			bottomSheet.SetBackgroundResource(Config.BackgroundDrawableId);
		}

		protected override void InitMenuItems()
		{
			contentView = View.FindViewById<LinearLayout>(Resource.Id.actionSheetContentView);

			// The rows sit in a vertical layout inside a scroll view, so a long list scrolls
			// within the sheet.
			var scrollView = new ScrollView(contentView.Context);
			contentView.AddView(scrollView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			scrollView.FillViewport = true;

			var linearLayout = new LinearLayout(contentView.Context);
			scrollView.AddView(linearLayout, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
			linearLayout.Orientation = Orientation.Vertical;
			
			foreach (var actionItem in actionItems)
			{
				// Each row is inflated from the shared menu-item layout through a stub, which
				// gives the row's root the menuItemLayoutRoot id.
				var actionItemLayoutStub = new ViewStub(contentView?.Context)
				{
					LayoutResource = Resource.Layout.layout_nav_view_menu_item,
					InflatedId = Resource.Id.menuItemLayoutRoot
				};

				linearLayout?.AddView(actionItemLayoutStub);

				var actionItemLayout = actionItemLayoutStub.Inflate();
				actionItemLayout.AddClickHandler(() =>
				{
					// Clearing the listener first keeps a second tap from changing Result while
					// the sheet closes.
					actionItemLayout?.SetOnClickListener(null);
					Result = actionItem.Action;
					Dismiss();
				}, 1000);

				var menuImage = actionItemLayout?.FindViewById<ImageView>(Resource.Id.menuItemImageView);
				var iconResource = ActionSheetIconResolver.ConvertToImageId(actionItem.IconName);

				// -1 is the resolver's answer for no matching drawable, and the image view then
				// keeps its layout default.
				if (iconResource != -1 && menuImage != null)
				{
					menuImage.SetImageResource(iconResource);
				}

				var menuTitle = actionItemLayout?.FindViewById<TextView>(Resource.Id.menuItemTextView);
				menuTitle?.SetText(actionItem.Title, TextView.BufferType.Normal);

				var menuItemTextAccessory = actionItemLayout?.FindViewById<TextView>(Resource.Id.menuItemTextAccessory);

				// Only text accessories are shown; other accessory kinds leave the accessory view
				// as laid out.
				if (actionItem.Accessory is ActionSheetItemTextAccessory textAccessory)
				{
					menuItemTextAccessory?.SetText(textAccessory.Text, TextView.BufferType.Normal);
				}
			}
			
			foreach (var actionItemView in actionItemViews)
			{
				linearLayout?.AddView(actionItemView);
			}
		}
	}
}
