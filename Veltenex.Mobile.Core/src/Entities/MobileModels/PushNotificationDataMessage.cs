/*
 * Carries the data of a push notification: its id, session, time, and the employee and company it
 * targets.
 */
using System;

namespace Veltenex.Mobile.Core.Entities.MobileModels
{
    public class PushNotificationDataMessage
    {
        public string NotificationId { get; set; }

        public string SessionId { get; set; }

        public DateTime Time { get; set; }

        public string EmployeeId { get; set; }

        public string CompanyId { get; set; }
    }
}
