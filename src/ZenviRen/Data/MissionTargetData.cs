/*
 * Per-target entry whose DescKey names the localization text shown for that mission target.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.OptOut)]
    public class MissionTargetData
    {
        public string DescKey;
    }
}
