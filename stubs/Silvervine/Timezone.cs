// Stand-in for Silvervine's SilvervineServerEngine.Timezone (the zone a Timestamp is read in).
using System;

namespace SilvervineServerEngine
{
    public sealed class Timezone
    {
        public static readonly Timezone UTC = new Timezone(TimeSpan.Zero);

        public TimeSpan Offset { get; private set; }

        private Timezone(TimeSpan offset)
        {
            Offset = offset;
        }
    }
}
