/*
 * Builds read-only snapshots of duel state. A character, a player, a board slot and a wave deck
 * definition are each read once in a constructor, and their values are copied into readonly
 * fields. SlotInformation nests a CharacterInformation for the slot's occupant, so a slot snapshot
 * also captures the character standing on it. The parameterless constructors build placeholder
 * objects with empty lists, and PlayerInformation's version also uses -1 for its numeric fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;

namespace ZenviRen.BattlefieldInformation
{
    /// <summary>
    /// Scalar values are fixed at construction. Flags and Conditions hold whatever objects the
    /// character's getters return, and readonly only stops those references from being reassigned,
    /// not their contents from changing.
    /// </summary>
    public class CharacterInformation
    {        
        public readonly PlayerNo Owner;
        public readonly PlayerNo Controller;
        readonly public int Hp;
        readonly public int MaxHp;
        readonly public string Name;
        readonly public int Id;
        readonly public int Atk;
        readonly public int Turn;
        readonly public bool IsToken;
        readonly public bool IsTriggerUsable;
        readonly public EnumDictionary<CharacterFlag, int> Flags;
        readonly public List<Condition> Conditions;

        public CharacterInformation(Character character)
        {
            Owner = character.Owner;
            Controller = character.Controller;
            Hp = character.GetHp();
            Id = character.CardId;
            MaxHp = character.MaxHP;
            Name = character.Name;
            Atk = character.GetAttack();
            Turn = character.Turn;
            IsToken = character.IsToken;
            Flags = character.GetFlags();
            Conditions = character.GetConditionList();
            IsTriggerUsable = character.IsTriggerUsable();
        }
    }

    public class PlayerInformation
    {
        
        public readonly PlayerNo PlayerNo;
        public readonly int ResourceCount;        
        public readonly int Hp;
        public readonly int HpMax;
        public readonly int KoCount;

        public readonly List<PlayerCondition> PlayerConditions;
        public readonly List<KeyValuePair<PlayerFlag, int>> Flags;
        public readonly List<CardDesc> HandCards;
        public readonly List<CardDesc> LibraryCards;
        public readonly List<CardDesc> UsedZoneCards;
        public readonly List<CardDesc> DeckCards;
        public readonly List<CardDesc> TokenCardList;

        public PlayerInformation(Duel duel, Player player)
        {
            PlayerNo = player.PlayerNo;            
            ResourceCount = player.ResourceCount;
            Hp = player.HP;
            HpMax = player.MaxHp;            
            KoCount = player.Records.Get(ObjectiveType.KnockOut);
            PlayerConditions = player.GetConditions();

            Flags = player.GetFlags();
            DeckCards = player.GetDeck().GetCards();
            HandCards = player.GetHand().GetCardList();
            LibraryCards = player.GetLibrary().GetCardList();
            UsedZoneCards = player.GetUsedZone().GetCardList();
            TokenCardList = player.GetTokenCardList();
        }


        /// <summary>
        /// Placeholder for a player with no data. The value -1 marks each count as unknown, lists
        /// start empty and PlayerNo keeps its default value. TokenCardList is not assigned, so it
        /// stays null.
        /// </summary>
        public PlayerInformation()
        {

            ResourceCount = -1;           
            Hp = -1;
            HpMax = -1;
            KoCount = -1;
            PlayerConditions = new List<PlayerCondition>();
            Flags = new List<KeyValuePair<PlayerFlag, int>>();
            HandCards = new List<CardDesc>();
            LibraryCards = new List<CardDesc>();
            UsedZoneCards = new List<CardDesc>();
            DeckCards = new List<CardDesc>();
        }
    }


    public class SlotInformation
    {
        readonly public List<SlotFlag> Flags;
        readonly public SlotEnum SlotEnum;
        readonly public CharacterInformation CharacterInformation;
        readonly public List<SlotCondition> SlotConditions;


        /// <summary>
        /// Empty-slot placeholder: SlotEnum keeps its default value and CharacterInformation stays
        /// null.
        /// </summary>
        public SlotInformation()
        {
            Flags = new List<SlotFlag>();
            SlotConditions = new List<SlotCondition>();           
        }
        public SlotInformation(Slot slot)
        {
            Flags = slot.Flags;
            SlotEnum = slot.SlotEnum;
            SlotConditions = slot.SlotConditions;            
            // An unoccupied slot leaves CharacterInformation null, so readers must check it before
            // use.
            if (slot.GetCharacter() != null)
            {
                CharacterInformation = new CharacterInformation(slot.GetCharacter());
            }
        }
    }
    public class WaveDeckInformation
    {
        public readonly List<SlotEnum> SlotList;
        public readonly string Name;
        public readonly int Level;
        public readonly int Notice;
        public readonly RecruitOption RecruitOption;
        /// <summary>
        /// ToList copies the slot list so the snapshot does not share it with the wave deck data; a
        /// null source list becomes an empty one.
        /// </summary>
        public WaveDeckInformation(WaveDeckData waveDeck)
        {
            SlotList = waveDeck.SlotList != null ? waveDeck.SlotList.ToList() : new List<SlotEnum>();
            Name = waveDeck.Name;
            Notice = waveDeck.Notice;
            Level = waveDeck.Level;

            // RecruitOption exists only when the wave deck defines an option. Its FlagList is
            // copied, and a null source list becomes an empty one.
            if(waveDeck.Option != null)
            {
                RecruitOption = new RecruitOption()
                {
                    Hp = waveDeck.Option.Hp,
                    BaseAtk = waveDeck.Option.BaseAtk,
                    Tag = waveDeck.Option.Tag,
                    IsQuickRecruit = waveDeck.Option.IsQuickRecruit,
                    WaveOrder = waveDeck.Option.WaveOrder,
                    FlagList = waveDeck.Option.FlagList != null ? waveDeck.Option.FlagList.ToList() : new List<CharacterFlag>()
                };
            }
            else
            {
                RecruitOption = null;
            }
        }
    }
}
