// Stand-in for Silvervine's SilvervineServerEngine.Timezone (the zone a Timestamp is read in).
using System;

namespace SilvervineServerEngine
{
    public sealed class Timezone
    {
        public static readonly Timezone UTC = new Timezone(TimeSpan.Zero);

        public TimeSpan Offset { get; private set; }

        /// <summary>
        /// The zone at this offset from UTC.
        /// </summary>
        public static Timezone FromOffset(TimeSpan offset)
        {
            return offset == TimeSpan.Zero ? UTC : new Timezone(offset);
        }

        private Timezone(TimeSpan offset)
        {
            Offset = offset;
        }
    }
}
