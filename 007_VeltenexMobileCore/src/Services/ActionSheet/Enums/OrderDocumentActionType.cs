namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderDocumentActionType
{
    Edit,
    Delete,
    Download
}
