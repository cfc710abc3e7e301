/*
 * Two flags, My and Opponent, loaded per key into LeaderSpeechDataRepository.StageOptionData from
 * the voice option file.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.OptOut)]
    public class StageOptionData
    {
        [JsonProperty]
        public readonly bool My;
        [JsonProperty]
        public readonly bool Opponent;
    }
}
