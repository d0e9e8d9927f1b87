/*
 * Builds an alert-style bottom sheet whose content is one full-width button per added item.
 * AddMenuItem collects the items, and InitMenuItems turns them into buttons. A tap stores that
 * item's action as the fragment's Result and dismisses the sheet.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets;
using Mobile.Core.Utilities.ActionSheet;

namespace Mobile.Core.Common.Droid.Services.alertSheet.BottomSheets
{
    /// <summary>
    /// Alert sheet: the title as message and one button per item; a tap returns that item's action.
    /// </summary>
    public class AlertModalDialogFragment<TResult> : BaseModalDialogFragment<TResult>
    {
        private readonly List<AlertSheetButtonItems<TResult>> buttonItems = [];

        public void AddMenuItem(AlertSheetButtonItems<TResult> buttonItem)
        {
            // Only items added before InitMenuItems runs get a button.
            buttonItems.Add(buttonItem);
        }

        protected override void SetUpView()
        {
            bottomSheet.SetBackgroundResource(Config.AlertBackgroundDrawableId);
        }

        protected override void InitMenuItems()
        {
            var contentView = View.FindViewById<LinearLayout>(Resource.Id.actionSheetContentView);

            foreach (var buttonItem in buttonItems)
            {
                var button = new Button(contentView.Context) { Text = buttonItem.Title };
                button.AddClickHandler(() =>
                {
                    // Result is set before Dismiss, so it is already in place when the dismissal
                    // is handled.
                    Result = buttonItem.Action;
                    Dismiss();
                });
                contentView.AddView(button, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
        }
    }
}
