using System.Collections.Generic;
using EvtaRel.Data;
using IxmeZa;
using Melvezo;

namespace ZenviRen.Data
{
    /// <summary>
    /// Every card's and leader's effects, keyed by name, as the duel's TriggerTable.
    /// </summary>
    public class TriggerDataRepository : TriggerTable
    {
        public TriggerDataRepository()
        {
            Triggers = BundleResources.LoadEncodedJson<Dictionary<string, List<TriggerData>>>("Data/TriggerData");
        }

        /// <summary>
        /// The card's trigger values 1 to 3 at a level, in order, for its description text. A
        /// value with no entry for the level falls back to the card's plain value, and a value
        /// that has neither is left out.
        /// </summary>
        public static List<string> GetTriggerValueByLevel(CardData data, int level)
        {
            var values = new List<string>();
            for (int i = 1; i <= 3; ++i)
            {
                var levelValue = typeof(CardData).GetProperty("triggerValue" + i + "Level" + level);
                var value = levelValue != null ? (string)levelValue.GetValue(data, null) : null;
                if (value.IsNullOrEmpty())
                {
                    value = (string)typeof(CardData).GetProperty("triggerValue" + i).GetValue(data, null);
                }

                if (!value.IsNullOrEmpty())
                {
                    values.Add(value);
                }
            }
            return values;
        }
    }
}
