/*
 * Exception type with the three usual constructors and no state of its own beyond the base
 * Exception.
 */
namespace Mobile.Core.Utilities
{
    using System;

    public class PermissionLocalNotificationException : Exception
    {
        public PermissionLocalNotificationException()
        {
        }

        public PermissionLocalNotificationException(string message)
            : base(message)
        {
        }

        public PermissionLocalNotificationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
