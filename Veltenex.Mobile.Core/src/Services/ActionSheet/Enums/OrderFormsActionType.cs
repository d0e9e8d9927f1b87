using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

/// <summary>
/// The sheet offers Delete and the forms screen handles DeleteForm: both name the same value.
/// </summary>
public enum OrderFormsActionType
{
    [ActionSheetItem("ic_delete")] Delete,
    [ActionSheetItem("ic_delete")] DeleteForm = Delete
}
