/*
 * Choices for an order document: edit, delete and download; both document sheets return this type.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderDocumentActionType
{
    [ActionSheetItem("ic_edit")] Edit,
    [ActionSheetItem("ic_delete")] Delete,
    [ActionSheetItem("ic_download")] Download
}
