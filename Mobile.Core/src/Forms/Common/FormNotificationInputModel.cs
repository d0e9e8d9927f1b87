using System;
using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Request to notify the chosen employees (and the customer) that a form waits for them.
    /// </summary>
    public class FormNotificationInputModel
    {
        public int? FormId { get; set; }
        public Guid? MobileGuid { get; set; }
        public List<CommonFormEmployee> Employees { get; set; }
        public bool ToCustomer { get; set; }
    }
}
