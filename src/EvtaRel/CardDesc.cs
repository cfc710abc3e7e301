using System;
using Newtonsoft.Json;

namespace EvtaRel
{
    /// <summary>
    /// One card instance in a duel: which card (Name, Level), its id, who owns and who controls it,
    /// its current cost and how often it has been recruited and knocked out. Ids from TokenIdStart
    /// up belong to tokens made during the duel.
    /// </summary>
    public class CardDesc : ICloneable
    {
        public const int TokenIdStart = 10000;

        public CardDesc(string name, int cardId, int level, PlayerNo owner, int cardCost,
            bool penalty = false, bool isSilenced = false, bool isDisposable = false)
        {
            Name = name;
            CardId = cardId;
            Level = level;
            Owner = owner;
            Controller = owner;
            CardCost = cardCost;
            Penalty = penalty;
            IsSilenced = isSilenced;
            IsDisposable = isDisposable;
            IsCardAvailable = true;
        }

        [JsonConstructor]
        public CardDesc(string name, int cardId, int level, PlayerNo owner, PlayerNo controller, int cardCost, bool penalty,
            bool isSilenced, bool isDisposable, bool isCardAvailable, bool isReplaced, int recruitCount, int knockoutCount)
        {
            Name = name;
            CardId = cardId;
            Level = level;
            Owner = owner;
            Controller = controller;
            CardCost = cardCost;
            Penalty = penalty;
            IsSilenced = isSilenced;
            IsDisposable = isDisposable;
            IsCardAvailable = isCardAvailable;
            IsReplaced = isReplaced;
            RecruitCount = recruitCount;
            KnockoutCount = knockoutCount;
        }

        [JsonProperty] public string Name { get; private set; }
        [JsonProperty] public int CardId { get; private set; }
        [JsonProperty] public int Level { get; private set; }
        [JsonProperty] public PlayerNo Owner { get; private set; }
        [JsonProperty] public PlayerNo Controller { get; set; }
        [JsonProperty] public int CardCost { get; set; }
        [JsonProperty] public bool Penalty { get; private set; }

        /// <summary>
        /// A silenced card's effects do not fire.
        /// </summary>
        [JsonProperty] public bool IsSilenced { get; set; }

        /// <summary>
        /// A disposable card leaves the duel after its use instead of going to the used zone.
        /// </summary>
        [JsonProperty] public bool IsDisposable { get; set; }

        [JsonProperty] public bool IsCardAvailable { get; set; }

        /// <summary>
        /// Marked for replacement while the opening hand is being swapped.
        /// </summary>
        [JsonProperty] public bool IsReplaced { get; set; }

        /// <summary>
        /// Shown to the opponent while in the hand.
        /// </summary>
        [JsonProperty] public bool IsVisible { get; set; }

        [JsonProperty] public int RecruitCount { get; set; }
        [JsonProperty] public int KnockoutCount { get; set; }

        [JsonIgnore]
        public bool IsToken
        {
            get { return CardId >= TokenIdStart; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
