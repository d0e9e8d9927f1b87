using System;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Event arguments for PositionChanged events.
    /// </summary>
    public class PositionEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PositionEventArgs class.
        /// </summary>
        /// <param name="position">New position</param>
        public PositionEventArgs(GeoPosition position)
        {
            // A position is required, so handlers can read Position without a null check.
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }

            this.Position = position;
        }

        /// <summary>
        /// Gets the new position.
        /// </summary>
        public GeoPosition Position { get; private set; }
    }
}
