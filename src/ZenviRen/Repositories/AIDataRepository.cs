using System.Collections.Generic;
using EvtaRel.Duel.AI;
using IxmeZa;
using Newtonsoft.Json;
using ZenviRen.DuelScene;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// Per AI mode: the weights the AI scores a duel with, and the tasks its brain runs in order.
    /// A mode missing from the table throws KeyNotFoundException.
    /// </summary>
    public class AIDataRepository
    {
        [JsonObject(MemberSerialization.OptOut)]
        public class AIData
        {
            public AIScore Score;

            [JsonProperty(ItemConverterType = typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public List<AITask> Tasks;
        }

        private readonly Dictionary<AIMode, AIData> aiDataTable;

        public AIDataRepository()
        {
            aiDataTable = BundleResources.LoadEncodedJson<Dictionary<AIMode, AIData>>("Data/AIData");
        }

        public AIScore GetAIScore(AIMode aiMode)
        {
            return aiDataTable[aiMode].Score;
        }

        public List<AITask> GetAIBrainTasks(AIMode aiMode)
        {
            return aiDataTable[aiMode].Tasks;
        }
    }
}
