/*
 * Shows modal text sheets: two editable ones, the first also given texts for a delete alert, a
 * plain one, and a warning one that returns nothing. The other three wrap their text in
 * OptionalResult.
 */
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.Services.ActionSheet;

public interface ITextModalSheet
{
    Task<OptionalResult<string>> ShowEditableTextSheetAsync(string text, string placeholder, string deleteAlertTitle, string deleteAlertMessage, string deleteAlertActionTitle);
    Task<OptionalResult<string>> ShowItemsEditEditableTextSheetAsync(string text, string placeholder);
    Task<OptionalResult<string>> ShowTextModalSheetAsync(string text);
    void ShowWarningTextModalSheet(string text);
}
