/*
 * Keeps per-objective-type counts where an unrecorded type reads as zero; Add builds each total on
 * Get, and Clone copies the dictionary so the two records count apart.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// What a player has done in the duel, counted per objective type.
    /// </summary>
    public class PlayerRecord : ICloneable
    {
        public PlayerRecord()
        {
            Counts = new Dictionary<ObjectiveType, int>();
        }

        [JsonConstructor]
        public PlayerRecord(Dictionary<ObjectiveType, int> counts)
        {
            // A null map, such as from JSON, becomes empty.
            Counts = counts ?? new Dictionary<ObjectiveType, int>();
        }

        [JsonProperty] public Dictionary<ObjectiveType, int> Counts { get; private set; }

        public int Get(ObjectiveType type)
        {
            int count;
            // An absent type leaves count at 0.
            Counts.TryGetValue(type, out count);
            return count;
        }

        public void Add(ObjectiveType type, int value)
        {
            // From nothing, Add(type, 3) stores 3; then Add(type, 2) stores 5.
            Counts[type] = Get(type) + value;
        }

        public object Clone()
        {
            return new PlayerRecord(new Dictionary<ObjectiveType, int>(Counts));
        }
    }
}
