/*
 * SQLite row holding one odometer reading; Id is the primary key and defaults to Guid.Empty.
 */
using Mobile.Core.BL.Contracts;
using SQLite;
using System;

namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsVirtualOdometer : IBusinessEntity, ITelematicsVirtualOdometer
    {
        [PrimaryKey]
        public Guid Id { get; set; } = Guid.Empty;
        public double VirtualOdometer { get; set; }
    }
}
