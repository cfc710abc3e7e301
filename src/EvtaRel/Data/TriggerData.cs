using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Data
{
    /// <summary>
    /// One effect of a card: when it fires (Trigger), whom it targets (TargettingData), what it
    /// does (Action) and its values per card level (Parameters, level to name to value).
    /// </summary>
    public class TriggerData
    {
        [JsonConstructor]
        public TriggerData(string name, TriggerType trigger, TargettingData targettingData, ActionType action,
            Dictionary<int, Dictionary<string, string>> parameters)
        {
            Name = name;
            Trigger = trigger;
            TargettingData = targettingData;
            Action = action;
            Parameters = parameters ?? new Dictionary<int, Dictionary<string, string>>();
        }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public TriggerType Trigger { get; private set; }

        [JsonProperty]
        public TargettingData TargettingData { get; private set; }

        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public ActionType Action { get; private set; }

        [JsonProperty]
        public Dictionary<int, Dictionary<string, string>> Parameters { get; private set; }

        /// <summary>
        /// The parameters for a card level. A level with no entry falls back to the highest level
        /// below it, then to the lowest level listed.
        /// </summary>
        public Dictionary<string, string> GetParameters(int level)
        {
            Dictionary<string, string> parameter;
            if (Parameters.TryGetValue(level, out parameter))
            {
                return parameter;
            }

            int best = int.MinValue;
            int lowest = int.MaxValue;
            foreach (var key in Parameters.Keys)
            {
                if (key < level && key > best) best = key;
                if (key < lowest) lowest = key;
            }

            if (best != int.MinValue) return Parameters[best];
            if (lowest != int.MaxValue) return Parameters[lowest];
            return new Dictionary<string, string>();
        }
    }
}
