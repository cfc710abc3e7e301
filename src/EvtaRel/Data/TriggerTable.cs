using System.Collections.Generic;

namespace EvtaRel.Data
{
    /// <summary>
    /// Every card's and leader's effects, keyed by the card or leader name.
    /// </summary>
    public class TriggerTable
    {
        public TriggerTable()
        {
            Triggers = new Dictionary<string, List<TriggerData>>();
        }

        public TriggerTable(Dictionary<string, List<TriggerData>> triggers)
        {
            Triggers = triggers ?? new Dictionary<string, List<TriggerData>>();
        }

        public Dictionary<string, List<TriggerData>> Triggers { get; protected set; }

        /// <summary>
        /// Null when the name has no effect.
        /// </summary>
        public List<TriggerData> GetTriggerDatas(string name)
        {
            List<TriggerData> triggers;
            if (name != null && Triggers.TryGetValue(name, out triggers))
            {
                return triggers;
            }
            return null;
        }

        public bool IsImplemented(string name)
        {
            var triggers = GetTriggerDatas(name);
            return triggers != null && triggers.Count > 0;
        }
    }
}
