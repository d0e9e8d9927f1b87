using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid.Services.ActionSheet
{
    public partial class ActionSheet
    {
        /// <summary>
        /// Shows the caller's own row views; closeAlert is set to a callback that dismisses the sheet.
        /// </summary>
        public Task<OptionalResult<TAction>> ShowCustomActionSheetItemsAsync<TAction>(string title, object[] alertRowItems, ref Action closeAlert)
        {
            var currentPage = new ModalDialogFragment<TAction> { TitleText = title };

            foreach (var rowView in alertRowItems.OfType<View>())
                currentPage.AddMenuItemView(rowView);

            closeAlert = currentPage.Dismiss;
            return currentPage.ShowAsync("ModalDialogFragment");
        }
    }
}
