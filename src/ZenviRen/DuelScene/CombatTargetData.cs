/*
 * Captures a combat participant, either a board slot or a leader, as a fixed snapshot of card,
 * damage and hp values plus mutable effect flags. The slot constructor prefers a combat result,
 * then the slot's live character, then empty placeholders; the leader constructor takes its values
 * from its result or the leader's current hp. Position lookups read the live slot or leader
 * transforms on every call.
 */
using UnityEngine;
using EvtaRel;
using EvtaRel.Duel;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class CombatTargetData
    {
        public readonly int CardID;
        public readonly string Name;
        public readonly int SlotEnum;
        public readonly int Damage;
        public readonly int Hp;
        public readonly PlayerNo PlayerNo;
        public readonly bool IsLeader;

        /// <summary>
        /// Both flags start true in each constructor and are switched through the chainable
        /// setters.
        /// </summary>
        public bool PlayEffect;
        public bool PlayRedBlink;

        /// <summary>
        /// When set, overrides the leader billboard as the position GetTargetPosition returns.
        /// </summary>
        public Transform LeaderTargetTransform;

        private readonly Slot slot;
        private readonly Leader leader;

        public CombatTargetData(Slot slot, CombatCharacterResult result = null)
        {
            PlayEffect = true;
            PlayRedBlink = true;

            SlotEnum = (int) slot.SlotEnum;

            if (result != null)
            {
                CardID = result.CardID;
                Name = result.CardName;
                Damage = result.Damage;
                Hp = result.Hp;
            }
            else if (slot.Character != null)
            {
                var defender = slot.Character;
                CardID = defender.Card.CardId;
                Name = defender.Card.Name;
                Damage = 0;
                Hp = defender.GetHp();
            }
            else
            {
                // An empty slot gets placeholder values: card id -1, empty name, zero damage and
                // zero hp.
                this.CardID = -1;
                this.Name = string.Empty;
                this.Damage = 0;
                this.Hp = 0;
            }
            this.PlayerNo = slot.PlayerNo;
            this.IsLeader = false;

            this.slot = slot;
        }

        public CombatTargetData(Leader leader, CombatLeaderResult result = null)
        {
            PlayEffect = true;
            PlayRedBlink = true;

            // A leader has no card or slot, so both ids are -1.
            CardID = -1;
            Name = string.Empty;
            SlotEnum = -1;

            if (result != null)
            {
                Damage = result.Damage;
                // Hp here comes from HpRemains, which SetBattleLog checks for a knockout at zero
                // or below.
                Hp = result.HpRemains;
            }
            else
            {
                Damage = 0;
                Hp = leader.CurrentHp;
            }
            PlayerNo = leader.PlayerNo;
            IsLeader = true;

            this.leader = leader;
        }

        public Slot GetSlot()
        {
            return slot;
        }

        public Leader GetLeader()
        {
            return leader;
        }

        /// <summary>
        /// Prefers the leader, then the slot, and returns Vector3.zero when neither reference is
        /// set.
        /// </summary>
        public Vector3 GetTargetPosition()
        {
            if (leader!=null)
            {
                return LeaderTargetTransform != null ? LeaderTargetTransform.position : leader.BillboardTransform.position;
            }
            else if (slot!=null)
            {
                return slot.transform.position; // 슬롯 자체 타겟
            }
            else
            {
                return Vector3.zero;
            }
        }

        /// <summary>
        /// For a slot, falls back to the slot's own transform when no character stands in it.
        /// </summary>
        public Vector3 GetCenterPosition()
        {
            if (leader!=null)
            {
                return leader.BillboardTransform.position; // 리더 센터 타겟
            } 
            else if (slot!=null)
            {
                return slot.Character != null ? slot.Character.CharacterCenterTransform.position : slot.transform.position;
            }
            else
            {
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Both setters return this so flags can be set in a chain.
        /// </summary>
        public CombatTargetData SetPlayEffectFlag(bool flag)
        {
            PlayEffect = flag;
            return this;
        }

        public CombatTargetData PlayRedBlinkFlag(bool flag)
        {
            PlayRedBlink = flag;
            return this;
        }
    }
}
