/*
 * Fills a bottom sheet dialog with a list of strings and an optional cancel button, then shows it
 * fully expanded. A tapped row is reported to the caller's handler by its position, and the sheet
 * closes after that.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Mobile.Core.Interfaces;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility.Extensions
{
    public static class BottomSheetDialogExtensions
    {
        /// <summary>
        /// This is resolved from the TinyIoC container when the class is first used, so
        /// ICommonStrings must already be registered by then.
        /// </summary>
        public static ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

        public static void ShowListAndItems(this BottomSheetDialog bottomSheetDialog, string[] items, System.EventHandler<DialogClickEventArgs> handler,
            bool showCancel = true, System.Action actionCancel = null)
        {
            // The inflated layout must contain the list, the row layout's text view and the cancel
            // text view looked up below.
            View sheetView = bottomSheetDialog.LayoutInflater.Inflate(_Microsoft.Android.Resource.Designer.Resource.Layout.BottomSheetDialogLayout, null);
            var listView = sheetView.FindViewById<ListView>(_Microsoft.Android.Resource.Designer.Resource.Id.GeneralLV);
            var adapter = new ArrayAdapter(bottomSheetDialog.Context, _Microsoft.Android.Resource.Designer.Resource.Layout.BottomSheetItemList, _Microsoft.Android.Resource.Designer.Resource.Id.bottomsheetTV, items);

            listView.Adapter = adapter;

            bottomSheetDialog.SetContentView(sheetView);
            listView.ItemClick += (sender, e) =>
            {
                // The handler runs before the sheet is dismissed. The position is the item's index
                // in the array, so it maps straight back to the caller's items.
                handler.Invoke(sender, new DialogClickEventArgs(e.Position));
                bottomSheetDialog.Dismiss();
            };
            var cancelButton = sheetView.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.ButtonNegativeTV);
            // The cancel text is set even when the button ends up hidden.
            cancelButton.Text = CommonStrings.Cancel;
            if (showCancel)
            {
                cancelButton.Visible(true);
                // Cancel dismisses the sheet first and then runs the optional callback.
                cancelButton.AddClickHandler(() =>
                    {
                        bottomSheetDialog.Dismiss();
                        actionCancel?.Invoke();
                    });
            }
            else
            {
                cancelButton.Visible(false);
            }

            bottomSheetDialog.Show();

            // This runs after Show, and the state is forced to expanded so the whole list opens
            // instead of a collapsed peek.
            BottomSheetBehavior.From((sheetView.Parent as View)).State = BottomSheetBehavior.StateExpanded;
        }
    }
}
