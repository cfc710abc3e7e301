/*
 * Supplies the TBorder types that give each content its own EpochDate type. All four set the same
 * boundary: local midnight, with UseUTC false and BorderTime zero.
 */
using System;

namespace EvtaRel
{
    /// <summary>
    /// Where the game's days begin for each content: at midnight in the user's timezone.
    /// </summary>
    public static class EpochDateBorder
    {
        /// <summary>
        /// Because these are distinct types, EpochDate&lt;BorderAttendance&gt; and
        /// EpochDate&lt;BorderShop&gt; cannot be compared or mixed, even though their days
        /// coincide.
        /// </summary>
        public class BorderAttendance : IEpochDateBorder
        {
            public bool UseUTC { get { return false; } }
            public TimeSpan BorderTime { get { return TimeSpan.Zero; } }
        }

        public class BorderInfinity : IEpochDateBorder
        {
            public bool UseUTC { get { return false; } }
            public TimeSpan BorderTime { get { return TimeSpan.Zero; } }
        }

        public class BorderShop : IEpochDateBorder
        {
            public bool UseUTC { get { return false; } }
            public TimeSpan BorderTime { get { return TimeSpan.Zero; } }
        }

        public class BorderTrial : IEpochDateBorder
        {
            public bool UseUTC { get { return false; } }
            public TimeSpan BorderTime { get { return TimeSpan.Zero; } }
        }
    }
}
