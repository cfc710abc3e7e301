using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// One flag per speech category of LeaderSpeechData. Named templates are loaded from
    /// Data/VoiceAvailabilityTemplates, and the fields are filled only by Json deserialization.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class SpeechAvailabilityData
    {
        public readonly bool AllowMatchingScene;
        public readonly bool AllowStartOfTurn;
        public readonly bool AllowAttackMove;
        public readonly bool AllowFinishingAttack;
        public readonly bool AllowMatchLoss;
        public readonly bool AllowMatchWin;
        public readonly bool AllowUsingActionCard;
        public readonly bool AllowFirstShard;
        public readonly bool AllowShardObtainA;
        public readonly bool AllowShardObtainB;
        public readonly bool AllowShardObtainC;
        public readonly bool AllowMaximumShards;
        public readonly bool AllowInsufficientShards;
        public readonly bool AllowCardSwitch;
    }
}
