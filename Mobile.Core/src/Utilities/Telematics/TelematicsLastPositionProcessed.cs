/*
 * Persists the running telematics state as one SQLite row, keyed by a Guid that defaults to
 * Guid.Empty. The row holds total distance, several reference positions, whether a start position
 * was sent, and a speed-over-idle counter.
 */
using System;
using Mobile.Core.BL.Contracts;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsLastPositionProcessed: IBusinessEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; } = Guid.Empty;

        public double TotalDistanceTraveled { get; set; }

        /// <summary>
        /// Each TextBlob position is stored as serialized text in the named string property next to
        /// it. The object property itself is not a column.
        /// </summary>
        [TextBlob(nameof(LastPositionBlobbed))]
        public TelematicsPosition LastPosition { get; set; }
        public string LastPositionBlobbed { get; set; }

        [TextBlob(nameof(StopStartPositionBlobbed))]
        public TelematicsPosition StopStartPosition { get; set; }
        public string StopStartPositionBlobbed { get; set; }

        [TextBlob(nameof(LastTrackingSentBlobbed))]
        public TelematicsPosition LastTrackingSent { get; set; }
        public string LastTrackingSentBlobbed { get; set; }

        [TextBlob(nameof(LastPositionForTravelTimeBlobbed))]
        public TelematicsPosition LastPositionForTravelTime { get; set; }
        public string LastPositionForTravelTimeBlobbed { get; set; }

        public bool IsPositionStartSent { get; set; }

        public int CountSpeedOverIdleForStopEnd { get; set; }
    }
}
