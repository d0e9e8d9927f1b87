using System;
using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Request to e-mail a form (by its server id, or its MobileGuid while it has none).
    /// </summary>
    public class EmailFormManagerForm
    {
        public int? FormId { get; set; }
        public Guid? MobileGuid { get; set; }
        public List<string> Emails { get; set; }
    }
}
