/*
 * Holds one queued change message for the device: company, employee, change type, table, data and
 * time.
 */
using System;

namespace Veltenex.Mobile.Core.Entities.Response.Cbm
{
    public class ClientBoundMessage
    {
        public long MobileCBMQueueID { get; set; }

        /// <summary>
        /// Strings start empty rather than null.
        /// </summary>
        public string CompanyNumber { get; set; } = "";

        public string EmployeeID { get; set; } = "";

        public string ChangeType { get; set; } = "";

        public string ChangeTable { get; set; } = "";

        public string ChangeData { get; set; } = "";

        public DateTime ChangeTime { get; set; }
    }
}
