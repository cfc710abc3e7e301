/*
 * Per-template flags, one for each of the fourteen speech situations in LeaderSpeechData; Allow
 * flags pair by name with those arrays. LeaderSpeechDataRepository loads them as the values of
 * SpeechAvailabilityTemplates. A flag missing from the JSON stays false, the bool default.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SpeechAvailabilityData
    {
        [JsonProperty] public readonly bool AllowMatchingScene;
        [JsonProperty] public readonly bool AllowStartOfTurn;
        [JsonProperty] public readonly bool AllowAttackMove;
        [JsonProperty] public readonly bool AllowFinishingAttack;
        [JsonProperty] public readonly bool AllowMatchLoss;
        [JsonProperty] public readonly bool AllowMatchWin;
        [JsonProperty] public readonly bool AllowUsingActionCard;
        [JsonProperty] public readonly bool AllowFirstShard;
        [JsonProperty] public readonly bool AllowShardObtainA;
        [JsonProperty] public readonly bool AllowShardObtainB;
        [JsonProperty] public readonly bool AllowShardObtainC;
        [JsonProperty] public readonly bool AllowMaximumShards;
        [JsonProperty] public readonly bool AllowInsufficientShards;
        [JsonProperty] public readonly bool AllowCardSwitch;
    }
}
