using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// One side of a duel: leader HP, resources, the deck and its zones (hand, library, used zone),
    /// tokens made during the duel, flags, conditions and records.
    /// </summary>
    public class Player : ICloneable
    {
        /// <summary>
        /// Deck card ids of Player1 start at 1 and those of Player2 at 101.
        /// </summary>
        public static int GetDeckStartId(PlayerNo playerNo)
        {
            return (int)playerNo * 100 + 1;
        }

        public Player(Duel duel, PlayerNo playerNo, Leader leader, int hp, int maxHp, DeckInfo deckInfo, int initialResource, Random random)
        {
            PlayerNo = playerNo;
            Leader = leader;
            HP = hp;
            MaxHp = maxHp;
            ResourceCount = initialResource;
            MaxResourceCount = DuelConstant.MaxResourceCount;
            MaxHandAfterDraw = DuelConstant.MaxHandCount;
            tokenCards = new List<CardDesc>();
            flags = new Dictionary<PlayerFlag, int>();
            conditions = new List<PlayerCondition>();
            Records = new PlayerRecord();
            ShowedCardRecords = new Dictionary<string, int>();
            ActionRecords = new Dictionary<string, int>();
            UseCardRecords = new List<string>();
            SynergyCounts = new Dictionary<string, int>();
            Deal(duel, deckInfo, random);
        }

        [JsonConstructor]
        public Player(PlayerNo playerNo, Leader leader, int hp, int maxHp, int resourceCount, int maxResourceCount, Deck deck, Hand hand,
            Library library, UsedZone usedZone, List<CardDesc> tokenCards, Dictionary<PlayerFlag, int> flags, List<PlayerCondition> conditions,
            bool ignoreDamage, bool ignoreConsumeResource, bool hideHp, int recentUsedCardCost, int maxHandAfterDraw, int timeoutCount,
            int savedResource, Dictionary<string, int> synergyCounts, PlayerRecord records, Dictionary<string, int> showedCardRecords,
            Dictionary<string, int> actionRecords, List<string> useCardRecords)
        {
            PlayerNo = playerNo;
            Leader = leader;
            HP = hp;
            MaxHp = maxHp;
            ResourceCount = resourceCount;
            MaxResourceCount = maxResourceCount;
            this.deck = deck ?? new Deck();
            this.hand = hand ?? new Hand();
            this.library = library ?? new Library();
            this.usedZone = usedZone ?? new UsedZone();
            this.tokenCards = tokenCards ?? new List<CardDesc>();
            this.flags = flags ?? new Dictionary<PlayerFlag, int>();
            this.conditions = conditions ?? new List<PlayerCondition>();
            IgnoreDamage = ignoreDamage;
            IgnoreConsumeResource = ignoreConsumeResource;
            HideHp = hideHp;
            RecentUsedCardCost = recentUsedCardCost;
            MaxHandAfterDraw = maxHandAfterDraw;
            TimeoutCount = timeoutCount;
            SavedResource = savedResource;
            SynergyCounts = synergyCounts ?? new Dictionary<string, int>();
            Records = records ?? new PlayerRecord();
            ShowedCardRecords = showedCardRecords ?? new Dictionary<string, int>();
            ActionRecords = actionRecords ?? new Dictionary<string, int>();
            UseCardRecords = useCardRecords ?? new List<string>();
            BindZones();
        }

        [JsonProperty] public PlayerNo PlayerNo { get; private set; }
        [JsonProperty] public Leader Leader { get; private set; }
        [JsonProperty] public int HP { get; set; }
        [JsonProperty] public int MaxHp { get; set; }
        [JsonProperty] public int ResourceCount { get; set; }
        [JsonProperty] public int MaxResourceCount { get; set; }

        [JsonProperty("deck")] private Deck deck;
        [JsonProperty("hand")] private Hand hand;
        [JsonProperty("library")] private Library library;
        [JsonProperty("usedZone")] private UsedZone usedZone;
        [JsonProperty("tokenCards")] private List<CardDesc> tokenCards;
        [JsonProperty("flags")] private Dictionary<PlayerFlag, int> flags;
        [JsonProperty("conditions", ItemTypeNameHandling = TypeNameHandling.Auto)] private List<PlayerCondition> conditions;

        [JsonProperty] public bool IgnoreDamage { get; set; }
        [JsonProperty] public bool IgnoreConsumeResource { get; set; }
        [JsonProperty] public bool HideHp { get; set; }
        [JsonProperty] public int RecentUsedCardCost { get; set; }

        /// <summary>
        /// The draw phase fills the hand up to this many cards.
        /// </summary>
        [JsonProperty] public int MaxHandAfterDraw { get; set; }

        [JsonProperty] public int TimeoutCount { get; set; }

        /// <summary>
        /// Resource put aside by an effect, to be spent by a later one.
        /// </summary>
        [JsonProperty] public int SavedResource { get; set; }

        /// <summary>
        /// How many of the player's characters on the field belong to each synergy team.
        /// </summary>
        [JsonProperty] public Dictionary<string, int> SynergyCounts { get; private set; }

        /// <summary>
        /// Whether a character of the synergy team stands on the player's side.
        /// </summary>
        public bool HasSynergy(string collectionTeam)
        {
            int count;
            return collectionTeam != null && SynergyCounts.TryGetValue(collectionTeam, out count) && count > 0;
        }

        [JsonProperty] public PlayerRecord Records { get; private set; }

        /// <summary>
        /// Every card the player has shown, with its level.
        /// </summary>
        [JsonProperty] public Dictionary<string, int> ShowedCardRecords { get; private set; }

        /// <summary>
        /// Action counts keyed by their joined key, such as "ActionCard/Nova".
        /// </summary>
        [JsonProperty] public Dictionary<string, int> ActionRecords { get; private set; }

        /// <summary>
        /// "type:card" for every card the player used, in order.
        /// </summary>
        [JsonProperty] public List<string> UseCardRecords { get; private set; }

        private void BindZones()
        {
            Func<int, CardDesc> lookup = FindCardDesc;
            hand.Bind(lookup);
            library.Bind(lookup);
            usedZone.Bind(lookup);
        }

        public Deck GetDeck() { return deck; }
        public Hand GetHand() { return hand; }
        public Library GetLibrary() { return library; }
        public UsedZone GetUsedZone() { return usedZone; }
        public List<CardDesc> GetTokenCardList() { return tokenCards; }

        public void SetDeck(Deck newDeck)
        {
            deck = newDeck;
        }

        public void SetHand(Hand newHand)
        {
            hand = newHand;
            BindZones();
        }

        public void SetLibrary(Library newLibrary)
        {
            library = newLibrary;
            BindZones();
        }

        public void SetUsedZone(UsedZone newUsedZone)
        {
            usedZone = newUsedZone;
            BindZones();
        }

        public void SetResourceCount(int count)
        {
            ResourceCount = count;
        }

        public void SetHp(int hp)
        {
            HP = hp;
        }

        public void SetIgnoreDamage(bool ignoreDamage)
        {
            IgnoreDamage = ignoreDamage;
        }

        public void SetNewLeader(Leader leader)
        {
            Leader = leader;
        }

        /// <summary>
        /// Replaces the deck and deals the new cards again: an opening hand from the top, the rest
        /// into the library. The used zone is emptied.
        /// </summary>
        public void SetNewDeck(Duel duel, DeckInfo deckInfo)
        {
            Deal(duel, deckInfo, duel.Random);
        }

        private void Deal(Duel duel, DeckInfo deckInfo, Random random)
        {
            deck = new Deck(duel, deckInfo, PlayerNo, GetDeckStartId(PlayerNo));
            var ids = deck.GetCards().Select(card => card.CardId).OrderBy(id => random.Next()).ToList();
            int handCount = Math.Min(DuelConstant.InitialHandCount, ids.Count);
            hand = new Hand(ids.Take(handCount).ToList());
            library = new Library(ids.Skip(handCount).ToList());
            usedZone = new UsedZone();
            BindZones();
        }

        /// <summary>
        /// Moves cards from the top of the library into the hand until it holds MaxHandAfterDraw.
        /// </summary>
        public void DrawCardsToMaxHand()
        {
            while (hand.Count < MaxHandAfterDraw && library.Count > 0)
            {
                int id = library.Top.Value;
                library.RemoveCard(id);
                hand.AddCard(id);
            }
        }

        public CardDesc FindCardDesc(int cardId)
        {
            return deck.FindCardById(cardId) ?? tokenCards.FirstOrDefault(card => card.CardId == cardId);
        }

        public void RegisterToken(CardDesc card)
        {
            if (FindCardDesc(card.CardId) == null)
            {
                tokenCards.Add(card);
            }
        }

        /// <summary>
        /// The cost the player pays for a card: nothing under CardCostZero, one more under
        /// CardCostRaise, the last used card's cost under RecentUsedCardCost.
        /// </summary>
        public int GetCardCost(int cost)
        {
            if (HasFlag(PlayerFlag.CardCostZero)) return 0;
            if (HasFlag(PlayerFlag.RecentUsedCardCost)) cost = RecentUsedCardCost;
            if (HasFlag(PlayerFlag.CardCostRaise)) cost += 1;
            return Math.Max(0, cost);
        }

        public bool HasFlag(PlayerFlag flag)
        {
            return flags.ContainsKey(flag);
        }

        /// <summary>
        /// duration is the number of turns the flag lasts; -1 keeps it until it is unset.
        /// </summary>
        public void SetFlag(PlayerFlag flag, int duration)
        {
            flags[flag] = duration;
        }

        public void UnsetFlag(PlayerFlag flag)
        {
            flags.Remove(flag);
        }

        public List<KeyValuePair<PlayerFlag, int>> GetFlags()
        {
            return flags.ToList();
        }

        public List<PlayerCondition> GetConditions()
        {
            return conditions;
        }

        public void AddCondition(PlayerCondition condition)
        {
            conditions.Add(condition);
        }

        public void RemoveCondition(int conditionId)
        {
            conditions.RemoveAll(condition => condition.ConditionId == conditionId);
        }

        public PlayerCondition FindCondition(int conditionId)
        {
            return conditions.FirstOrDefault(condition => condition.ConditionId == conditionId);
        }

        public object Clone()
        {
            var deckCopy = deck.Clone();
            return new Player(PlayerNo, Leader == null ? null : (Leader)Leader.Clone(), HP, MaxHp, ResourceCount, MaxResourceCount,
                deckCopy, new Hand(new List<int>(hand.CardIdList)), new Library(new List<int>(library.CardIdList)),
                new UsedZone(new List<int>(usedZone.CardIdList)), CopyCollection.Clone(tokenCards) as List<CardDesc>,
                new Dictionary<PlayerFlag, int>(flags), CopyCollection.Clone(conditions) as List<PlayerCondition>,
                IgnoreDamage, IgnoreConsumeResource, HideHp, RecentUsedCardCost, MaxHandAfterDraw, TimeoutCount, SavedResource,
                new Dictionary<string, int>(SynergyCounts), (PlayerRecord)Records.Clone(), new Dictionary<string, int>(ShowedCardRecords),
                new Dictionary<string, int>(ActionRecords), new List<string>(UseCardRecords));
        }
    }
}
