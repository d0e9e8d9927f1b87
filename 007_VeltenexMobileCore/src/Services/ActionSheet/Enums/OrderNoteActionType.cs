namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderNoteActionType
{
    Delete
}
