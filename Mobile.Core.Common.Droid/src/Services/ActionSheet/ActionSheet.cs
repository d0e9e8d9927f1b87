/*
 * Android side of IActionSheet. Each call builds a new bottom-sheet fragment, fills it with the
 * given title and items, shows it under a fixed tag and returns the fragment's task. That task
 * completes when the sheet is dismissed, with None if the user closes it without choosing.
 */
using System.Threading.Tasks;
using Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets;
using Mobile.Core.Common.Droid.Services.ActionSheet.Configuration;
using Mobile.Core.Common.Droid.Services.alertSheet.BottomSheets;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.ActionSheet;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Services.ActionSheet
{
    public partial class ActionSheet : IActionSheet
    {
        public Task<OptionalResult<TAction>> ShowActionSheetAsync<TAction>(string title,
            params ActionSheetItem<TAction>[] actionItems)
        {
            var currentPage = new ModalDialogFragment<TAction> { TitleText = title };

            // Items must be added before showing, since the fragment builds its rows only when its
            // view is created.
            foreach (var actionItem in actionItems)
                currentPage.AddMenuItem(actionItem);

            return currentPage.ShowAsync("ModalDialogFragment");
        }

        public virtual Task<OptionalResult<TAction>> ShowAlertSheetAsync<TAction>(string message, params AlertSheetButtonItems<TAction>[] alertButtonItems)
        {
            var currentPage = new AlertModalDialogFragment<TAction> { TitleText = message };

            foreach (var alertButtonItem in alertButtonItems)
                currentPage.AddMenuItem(alertButtonItem);

            return currentPage.ShowAsync("AlertModalDialogFragment");
        }

        /// <summary>
        /// The result is the chosen option's zero-based index; selectedIndex only sets which button
        /// starts checked.
        /// </summary>
        public virtual Task<OptionalResult<int>> ShowRadioButtonActionSheetAsync(string title, string[] options, int selectedIndex)
        {
            var fragment = new RadioButtonDialogFragment
            {
                TitleText = title,
                SelectedIndex = selectedIndex,
            };

            fragment.AddOptionsItems(options);

            return fragment.ShowAsync("RadioButtonDialogFragment");
        }
    }
}
