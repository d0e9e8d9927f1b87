namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderSystemsActionType
{
    Attach,
    Detach
}
