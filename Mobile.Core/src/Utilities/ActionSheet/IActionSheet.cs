/*
 * Declares the action sheet contract: each method shows a sheet and returns an OptionalResult,
 * typed by the caller's action type or, for the radio variant, an int index.
 */
using System;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.ActionSheet;

public interface IActionSheet
{
    Task<OptionalResult<TAction>> ShowActionSheetAsync<TAction>(string title = null, params ActionSheetItem<TAction>[] items);

    Task<OptionalResult<TAction>> ShowAlertSheetAsync<TAction>(string message, params AlertSheetButtonItems<TAction>[] alertButtonItems);

    /// <summary>
    /// Because closeAlert is passed by ref, an implementation can assign the delegate, and the
    /// caller then holds it.
    /// </summary>
    Task<OptionalResult<TAction>> ShowCustomActionSheetItemsAsync<TAction>(string title, object[] alertRowItems, ref Action closeAlert);

    Task<OptionalResult<int>> ShowRadioButtonActionSheetAsync(string title, string[] options, int selectedIndex);
}
