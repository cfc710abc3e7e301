/*
 * Keeps what changes about a card while it stands on the battlefield: its stats, a counted set of
 * flags and a list of attached conditions. The game constructor works out base HP and attack from
 * the card data through the level-enhance table, applies any penalty percent, and then starts Hp,
 * MaxHP and Attack from those values. The JSON constructor restores every stored value as it is.
 * Clone rebuilds a character through that same constructor from copied flags and the cloned
 * condition list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// A card on the battlefield: its stats, flags and conditions. The card's instance data
    /// (cost, recruit count...) stays in its CardDesc; the character keeps what changes while it
    /// is on the field.
    /// </summary>
    public class Character : ICloneable
    {
        /// <summary>
        /// The shades a character can be drawn with. The engine marks exhausted characters.
        /// </summary>
        public enum GradientType
        {
            Enemy,
            Attackable,
            Unreachable,
            Exhausted,
        }

        /// <summary>
        /// The penalty is applied before Hp, MaxHP and Attack are set, so all three start from the
        /// raised values.
        /// </summary>
        public Character(Duel duel, CardDesc desc, CardData cardData)
        {
            CardId = desc.CardId;
            Name = desc.Name;
            Owner = desc.Owner;
            Controller = desc.Controller;
            Level = desc.Level;
            RecruitCount = desc.RecruitCount;
            Turn = duel.Turn;
            CardType = cardData.cardType;
            BaseHp = CalculateBaseHp(duel.DuelType, desc, cardData, duel.CardEnhanceTable.EnhanceTable);
            BaseAttack = CalculateBaseAttack(duel.DuelType, desc, cardData, duel.CardEnhanceTable.EnhanceTable);
            if (duel.IsAIPenaltyTarget(desc.Controller))
            {
                // Integer division truncates the result: BaseHp 10 with AIPanelty 25 gives 10 *
                // 125 / 100 = 12.
                BaseHp = BaseHp * (100 + duel.AIPanelty) / 100;
                BaseAttack = BaseAttack * (100 + duel.AIPanelty) / 100;
            }
            // Hp and MaxHP both start at BaseHp, so a new character is always at full health.
            Hp = BaseHp;
            MaxHP = BaseHp;
            Attack = BaseAttack;
            flags = new Dictionary<CharacterFlag, int>();
            conditions = new List<Condition>();
        }

        /// <summary>
        /// Null flags or conditions become empty collections, so the flag and condition methods
        /// never need a null check.
        /// </summary>
        [JsonConstructor]
        public Character(int cardId, string name, PlayerNo owner, PlayerNo controller, int level, int recruitCount, int turn,
            CardType cardType, int baseHp, int baseAttack, int hp, int maxHP, int attack,
            Dictionary<CharacterFlag, int> flags, List<Condition> conditions)
        {
            CardId = cardId;
            Name = name;
            Owner = owner;
            Controller = controller;
            Level = level;
            RecruitCount = recruitCount;
            Turn = turn;
            CardType = cardType;
            BaseHp = baseHp;
            BaseAttack = baseAttack;
            Hp = hp;
            MaxHP = maxHP;
            Attack = attack;
            this.flags = flags ?? new Dictionary<CharacterFlag, int>();
            this.conditions = conditions ?? new List<Condition>();
        }

        [JsonProperty] public int CardId { get; private set; }
        [JsonProperty] public string Name { get; private set; }
        [JsonProperty] public PlayerNo Owner { get; private set; }
        [JsonProperty] public PlayerNo Controller { get; set; }
        [JsonProperty] public int Level { get; private set; }
        [JsonProperty] public int RecruitCount { get; private set; }

        /// <summary>
        /// The turn in which the character entered the battlefield.
        /// </summary>
        [JsonProperty] public int Turn { get; private set; }

        [JsonProperty] public CardType CardType { get; private set; }
        [JsonProperty] public int BaseHp { get; set; }
        [JsonProperty] public int BaseAttack { get; set; }
        [JsonProperty] public int Hp { get; set; }
        [JsonProperty] public int MaxHP { get; set; }
        [JsonProperty] public int Attack { get; set; }

        [JsonProperty("flags")]
        private readonly Dictionary<CharacterFlag, int> flags;

        [JsonProperty("conditions", ItemTypeNameHandling = TypeNameHandling.Auto)]
        private readonly List<Condition> conditions;

        [JsonIgnore]
        public bool IsToken
        {
            // Tokens are told apart from deck cards only by their id, which must be at or above
            // CardDesc.TokenIdStart.
            get { return CardId >= CardDesc.TokenIdStart; }
        }

        [JsonIgnore]
        public bool IsRange
        {
            get { return CardType == CardType.RangeCharacterCard; }
        }

        public int GetHp()
        {
            return Hp;
        }

        public int GetAttack()
        {
            // Attack itself can hold a negative value, and this getter reports it as 0: for
            // example, -3 gives 0.
            return Math.Max(0, Attack);
        }

        public bool IsTriggerUsable()
        {
            return !HasFlag(CharacterFlag.CanNotTrigger);
        }

        /// <summary>
        /// Each SetFlag raises the flag's count; UnsetFlag clears it whatever the count.
        /// </summary>
        public void SetFlag(CharacterFlag flag)
        {
            int count;
            // When the flag is missing, TryGetValue leaves count at 0, so the first SetFlag stores
            // 1 and the second stores 2.
            flags.TryGetValue(flag, out count);
            flags[flag] = count + 1;
        }

        public void UnsetFlag(CharacterFlag flag)
        {
            flags.Remove(flag);
        }

        public bool HasFlag(CharacterFlag flag)
        {
            // This checks only whether the key is present, so a flag counts as set whatever its
            // count.
            return flags.ContainsKey(flag);
        }

        public EnumDictionary<CharacterFlag, int> GetFlags()
        {
            // The result is a new EnumDictionary, so changing it does not change the character's
            // flags.
            var result = new EnumDictionary<CharacterFlag, int>();
            foreach (var pair in flags)
            {
                result[pair.Key] = pair.Value;
            }
            return result;
        }

        public List<Condition> GetConditionList()
        {
            // This returns the live list, so anything the caller adds or removes changes the
            // character directly.
            return conditions;
        }

        public void AddCondition(Condition condition)
        {
            conditions.Add(condition);
        }

        public void RemoveCondition(int conditionId)
        {
            // This removes every condition with that id, and does nothing when none match.
            conditions.RemoveAll(condition => condition.ConditionId == conditionId);
        }

        public Condition FindConditionById(int conditionId)
        {
            return conditions.FirstOrDefault(condition => condition.ConditionId == conditionId);
        }

        public T GetCondition<T>() where T : Condition
        {
            foreach (var condition in conditions)
            {
                // This returns the first condition in list order that is T or derives from T.
                var result = condition as T;
                if (result != null) return result;
            }
            return null;
        }

        public object Clone()
        {
            // The flag dictionary is copied entry by entry; the conditions go through
            // CopyCollection.Clone.
            var flagCopy = new Dictionary<CharacterFlag, int>(flags);
            var conditionCopy = CopyCollection.Clone(conditions) as List<Condition>;
            return new Character(CardId, Name, Owner, Controller, Level, RecruitCount, Turn, CardType, BaseHp, BaseAttack,
                Hp, MaxHP, Attack, flagCopy, conditionCopy);
        }

        /// <summary>
        /// The card's HP at its level. Slot machine duels use the card's slot HP when it has one.
        /// </summary>
        public static int CalculateBaseHp(DuelType duelType, CardDesc desc, CardData cardData, Dictionary<string, List<int>> enhanceTable)
        {
            // Slot HP is used only in slot machine mode and only when it is above 0; a slotHp of 0
            // falls back to the regular hp before level scaling.
            int hp = duelType.IsSlotMachineMode() && cardData.slotHp > 0 ? cardData.slotHp : cardData.hp;
            return hp.GetCharacterHpByLevel(enhanceTable, desc.Level, cardData.rarity);
        }

        public static int CalculateBaseAttack(DuelType duelType, CardDesc desc, CardData cardData, Dictionary<string, List<int>> enhanceTable)
        {
            // This chooses between slot attack and regular attack in the same way CalculateBaseHp
            // does for HP.
            int attack = duelType.IsSlotMachineMode() && cardData.slotAtk > 0 ? cardData.slotAtk : cardData.atk;
            return attack.GetCharacterAttackByLevel(enhanceTable, desc.Level, cardData.rarity);
        }
    }
}
