/*
 * Holds one leader's spoken lines for each match situation. The JSON supplies a localization key
 * per situation, and SetLanguage turns each key into a string array. It does so through
 * TranslateKey, which asks the localization repository for that key's text in CurrentLanguage and
 * splits it on '/'. The translated arrays are excluded from JSON and stay null until SetLanguage
 * has run at least once. Calling SetLanguage again rebuilds all fourteen arrays in the new
 * language.
 */
using ZenviRen.Localization;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// OptOut puts every public member into JSON unless it carries JsonIgnore, which is why the
    /// translated arrays and CurrentLanguage are marked that way.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class LeaderSpeechData
    {
        /// <summary>
        /// TranslateKey reads this, so SetLanguage must assign it before filling any array.
        /// </summary>
        [JsonIgnore]
        public Language CurrentLanguage { get; private set; }

        /// <summary>
        /// Each array holds the alternative lines for one situation, one element per '/'-separated
        /// piece of the translated text.
        /// </summary>
        [JsonIgnore]
        public string[] MatchingScene { get; private set; }
        [JsonIgnore]
        public string[] StartOfTurn { get; private set; }
        [JsonIgnore]
        public string[] AttackMove { get; private set; }
        [JsonIgnore]
        public string[] FinishingAttack { get; private set; }
        [JsonIgnore]
        public string[] MatchLoss { get; private set; }
        [JsonIgnore]
        public string[] MatchWin { get; private set; }
        [JsonIgnore]
        public string[] UsingActionCard { get; private set; }
        [JsonIgnore]
        public string[] FirstShard { get; private set; }
        [JsonIgnore]
        public string[] ShardObtainA { get; private set; }
        [JsonIgnore]
        public string[] ShardObtainB { get; private set; }
        [JsonIgnore]
        public string[] ShardObtainC { get; private set; }
        [JsonIgnore]
        public string[] MaximumShards { get; private set; }
        [JsonIgnore]
        public string[] InsufficientShards { get; private set; }
        [JsonIgnore]
        public string[] CardSwitch { get; private set; }

        [JsonProperty] public readonly string SelectionVoiceTypes;

        [JsonProperty] public readonly string OptionKey;
        [JsonProperty] public readonly string CounterpartLeader;

        /// <summary>
        /// Each *Key field names a localization entry; SetLanguage translates it into the array
        /// with the same name minus "Key".
        /// </summary>
        [JsonProperty] public readonly string MatchingSceneKey;
        [JsonProperty] public readonly string StartOfTurnKey;
        [JsonProperty] public readonly string AttackMoveKey;
        [JsonProperty] public readonly string FinishingAttackKey;
        [JsonProperty] public readonly string MatchLossKey;
        [JsonProperty] public readonly string MatchWinKey;
        [JsonProperty] public readonly string UsingActionCardKey;
        [JsonProperty] public readonly string FirstShardKey;
        [JsonProperty] public readonly string ShardObtainAKey;
        [JsonProperty] public readonly string ShardObtainBKey;
        [JsonProperty] public readonly string ShardObtainCKey;
        [JsonProperty] public readonly string MaximumShardsKey;
        [JsonProperty] public readonly string InsufficientShardsKey;
        [JsonProperty] public readonly string CardSwitchKey;


        /// <summary>
        /// Assigning CurrentLanguage first matters because every TranslateKey call below uses it;
        /// if it came later, the arrays would be built in the previous language.
        /// </summary>
        public void SetLanguage(Language targetLanguage)
        {
            CurrentLanguage = targetLanguage;

            MatchingScene = TranslateKey(MatchingSceneKey);
            StartOfTurn = TranslateKey(StartOfTurnKey);
            AttackMove = TranslateKey(AttackMoveKey);
            FinishingAttack = TranslateKey(FinishingAttackKey);
            MatchLoss = TranslateKey(MatchLossKey);
            MatchWin = TranslateKey(MatchWinKey);
            UsingActionCard = TranslateKey(UsingActionCardKey);
            FirstShard = TranslateKey(FirstShardKey);
            ShardObtainA = TranslateKey(ShardObtainAKey);
            ShardObtainB = TranslateKey(ShardObtainBKey);
            ShardObtainC = TranslateKey(ShardObtainCKey);
            MaximumShards = TranslateKey(MaximumShardsKey);
            InsufficientShards = TranslateKey(InsufficientShardsKey);
            CardSwitch = TranslateKey(CardSwitchKey);
        }

        /// <summary>
        /// For example, a translation of "Ready/Let's go" becomes ["Ready", "Let's go"]. Text with
        /// no '/' gives a one-element array, and an empty translation gives an array holding one
        /// empty string. A null translation would make Split throw NullReferenceException.
        /// </summary>
        private string[] TranslateKey(string key)
        {
            string translateValues = DB.LocalizationDataRepository.TranslateText(key, CurrentLanguage);
            string[] values = translateValues.Split('/');
            return values;
        }
    }
}
