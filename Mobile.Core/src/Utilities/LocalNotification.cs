/*
 * SQLite row keyed by its int Id that records a NotificationId; the Guid Id required by
 * IBusinessEntity is a separate explicit member.
 */
using SQLite;
using Mobile.Core.BL.Contracts;
using System;

namespace Mobile.Core.Utilities
{
    public class LocalNotification : IBusinessEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int NotificationId { get; set; }

        Guid IBusinessEntity.Id { get; set; }

    }
}
