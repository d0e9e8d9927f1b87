/*
 * Declares local notification scheduling. Notify returns an int, the same type that the cancel and
 * clear methods take as notification ids, and the enums list launch flags and iOS priority levels.
 */
using System.Collections.Generic;

namespace Mobile.Core.Utilities;

public interface ILocalNotificationCenter
{
    int Notify(LocalNotificationRequest notification);

    void BuildNativeNotificationRequest(LocalNotificationRequest notificationRequest);

    void CancelScheduledNotification(int notificationId);

    void CancelScheduledNotification(List<int> notificationIds);

    void ClearDisplayedNotification(List<int> notificationIds);

    bool AreNotificationsEnabled();
}

public enum NotificationActionFlag
{
    SingleTop,
    ClearTop
}

public enum iOSPriority
{
    Passive,
    Active,
    TimeSensitive,
    Critical
}
