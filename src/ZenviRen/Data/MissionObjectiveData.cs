/*
 * Per-objective entry whose DescKey names the localization text describing that objective.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.OptOut)]
    public class MissionObjectiveData
    {
        public string DescKey;
    }
}
