/*
 * Declares in-app notifications in three kinds: error, success and login error. Each setter takes
 * a message, an optional int identifier, optional bold text to prepend and a timeout that defaults
 * to Default. The enums list the timeout lengths and the notification types, and the types sit in
 * a second namespace.
 */
namespace Mobile.Core.Utilities.InAppNotification
{
    public interface IInAppNotificationService
    {
        void SetInAppNotificationError(string message, int? identifier = null, string boldMsgToPrepend = null, InAppNotificationTimeOut inAppNotificationTimeOut = InAppNotificationTimeOut.Default);

        void SetInAppNotificationSuccess(string message, int? identifier = null, string boldMsgToPrepend = null, InAppNotificationTimeOut inAppNotificationTimeOut = InAppNotificationTimeOut.Default);

        void SetInAppNotificationErrorLogin(string message, int? identifier = null, string boldMsgToPrepend = null, InAppNotificationTimeOut inAppNotificationTimeOut = InAppNotificationTimeOut.Default);
    }

    public enum InAppNotificationTimeOut
    {
        Default,
        Small,
        Medium,
        Long,
        Infinite,
    }
}

namespace Mobile.Core.Utilities
{
    public enum InAppNotificationType
    {
        Information,
        Confirmation,
        GreyOneTimeNotification,
        Warning
    }
}
