/*
 * Single-choice sheet: each option string becomes a radio button, and the button at SelectedIndex
 * starts checked. Checking another button stores its index as Result and dismisses the sheet.
 * Options and SelectedIndex must be set before the view is created.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Mobile.Core.Utilities;

#pragma warning disable
namespace Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets
{
	public class RadioButtonDialogFragment : BaseModalDialogFragment<int>
	{
		private LinearLayout contentView;
		private string[] optionItems = [];

		public int SelectedIndex { get; set; }

		public void AddOptionsItems(string[] options)
		{
			this.optionItems = options;
		}

		protected override void SetUpView()
		{
			bottomSheet.SetBackgroundResource(Config.BackgroundDrawableId);
		}

		protected override void InitMenuItems()
		{
			contentView = View.FindViewById<LinearLayout>(Resource.Id.actionSheetContentView);

			var scrollView = new ScrollView(contentView.Context);
			contentView.AddView(scrollView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			scrollView.FillViewport = true;

			var radioGroup = new RadioGroup(contentView.Context);
			// Margins set on LayoutParams are in pixels, not dp.
			scrollView.AddView(radioGroup,new RadioGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
			{
				LeftMargin = 28, TopMargin = 16, RightMargin = 28, BottomMargin = 16
			});

			for (var i = 0; i < optionItems.Length; i++)
			{
				var optionItem = optionItems[i];

				// Tag carries the option's index for the change handler. A SelectedIndex outside
				// the array, for example -1, leaves every button unchecked.
				var radioButton = new RadioButton(Activity)
				{
					Text = optionItem,
					Checked = i == SelectedIndex,
					LayoutParameters = new RadioGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
					{
                        LeftMargin = 16, RightMargin = 16, TopMargin = 16, BottomMargin = 16
                    },
					Tag = i
				};

				radioGroup.AddView(radioButton);
			}

			// The handler is attached only after the initial check is set, so preselecting a
			// button doesn't close the sheet.
			radioGroup.CheckedChange += (_, args) =>
			{
				// The index is read back from the Tag: with options A, B and C, checking C gives
				// Tag 2 and a Result of 2.
				if (!int.TryParse(radioGroup.FindViewById(args.CheckedId).Tag.ToString(), out var selectedIndex))
				{
					return;
				}

				this.Result = OptionalResult<int>.Create(selectedIndex);
				this.Dismiss();
			};
		}
	}
}
