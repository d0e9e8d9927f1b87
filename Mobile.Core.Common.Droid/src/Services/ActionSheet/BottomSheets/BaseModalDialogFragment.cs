/*
 * Common base for the action-sheet bottom sheets. It takes its configuration, icon resolver and
 * logger from the TinyIoC container, picks the FragmentManager that hosts the sheet, and restyles
 * the Material bottom-sheet container. It then has subclasses build their rows and background
 * before the title is filled in, with InitMenuItems running before SetUpView.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Services.ActionSheet.Configuration;
using Mobile.Core.Common.Droid.Services.ActionSheet.IconResolver;
using Mobile.Core.Utilities;
using TinyIoC;

#pragma warning disable
namespace Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets
{
	public abstract class BaseModalDialogFragment<TResult> : BaseSheetDialogFragment<TResult>
	{
		private TextView titleTextView;
		
		protected View horizontalSeparatorView;
		protected View bottomSheet;

		public BaseModalDialogFragment()
		{
			// BuildUp fills the [Inject] properties, so the configuration, resolver and logger
			// must be registered before any sheet is created; SheetResourceId reads Config when
			// the view is inflated.
			TinyIoCContainer.Current.BuildUp(this);
		}
		public string TitleText { get; set; }
		
		protected override int SheetResourceId => Config.ActionSheetResourceId;
		
		[Inject]
		public IActionSheetIconResolver ActionSheetIconResolver { get; set; }
		
		[Inject]
		public IActionSheetConfiguration Config { get; set; }
		
		[Inject]
		public ILogger Logger { get; set; }

		protected abstract void InitMenuItems();
		
		protected abstract void SetUpView();

		protected override FragmentManager GetFragmentManager()
		{
			// Without an AppCompat activity, the sheet falls back to this fragment's own child
			// manager.
			if (Platform.CurrentActivity is not AppCompatActivity currentActivity)
			{
				Logger.Error($"ModalDialogFragment.GetFragmentManager() no top activity");
				return ChildFragmentManager;
			}

			// The sheet is hosted under the first attached fragment's child manager if there is
			// one, and otherwise under the activity's manager.
			var topFragment = currentActivity.SupportFragmentManager.Fragments.FirstOrDefault();

			return topFragment?.ChildFragmentManager ?? currentActivity.SupportFragmentManager;
		}

		protected override void InitBottomSheet()
		{
			var paddingOffset = (int) Resources.GetDimension(Config.PaddingOffsetDimensionId);
			// design_bottom_sheet is the container the Material dialog wraps around the inflated
			// layout. Its own background is cleared so that only the padding and the subclass
			// background drawable show.
			var bottomSheetLayout = View.FindViewById<View>(Resource.Id.actionSheetContentView).Parent as View;
			bottomSheet = bottomSheetLayout.FindViewById<View>(Resource.Id.design_bottom_sheet);
			bottomSheet.BackgroundTintMode = Android.Graphics.PorterDuff.Mode.Clear;
			bottomSheet.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
			bottomSheet.SetBackgroundColor(Android.Graphics.Color.Transparent);
			bottomSheet.SetPadding(paddingOffset, paddingOffset, paddingOffset, paddingOffset);

			var bottomSheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior.From(bottomSheet);
			// Opens fully expanded instead of in the shorter peek state.
			bottomSheetBehavior.State = Google.Android.Material.BottomSheet.BottomSheetBehavior.StateExpanded;
			horizontalSeparatorView = View.FindViewById<View>(Resource.Id.horizontalSeparatorView);
			// A null or empty TitleText hides the separator, matching InitTitleTextView, which
			// hides the title itself.
			horizontalSeparatorView.Visibility = string.IsNullOrEmpty(TitleText) ? ViewStates.Gone : ViewStates.Visible;
		}

		protected override void InitBottomSheetContent()
		{
			InitMenuItems();
			SetUpView();
			InitTitleTextView();
		}

		private void InitTitleTextView()
		{
			titleTextView = View.FindViewById<TextView>(Resource.Id.addressTextView);
			titleTextView.SetText(TitleText, TextView.BufferType.Normal);
			titleTextView.Visibility = string.IsNullOrEmpty(TitleText) ? ViewStates.Gone : ViewStates.Visible;
		}
	}
}
