namespace Veltenex.Mobile.Core.Managers.ClientBoundMsg;

/// <summary>
/// Pushes are triggered as Push and handled as PushNotification: both name the same value.
/// </summary>
public enum SyncReason
{
    FallBackTimer,
    ForceSync,
    MoveToForeground,
    PushNotification,
    Push = PushNotification
}
