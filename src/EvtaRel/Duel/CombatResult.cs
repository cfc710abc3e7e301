using System.Collections.Generic;

namespace EvtaRel.Duel
{
    /// <summary>
    /// One character's side of a fight: who, where, the damage it took and the HP it was left with.
    /// </summary>
    public class CombatCharacterResult
    {
        public int CardID;
        public string CardName;
        public PlayerNo PlayerNo;
        public SlotEnum SlotEnum;
        public int Attack;
        public int Damage;
        public int Hp;

        public bool IsDead
        {
            get { return Hp <= 0; }
        }
    }

    /// <summary>
    /// A leader's side of a fight: the damage it took and the HP it was left with.
    /// </summary>
    public class CombatLeaderResult
    {
        public PlayerNo PlayerNo;
        public int Damage;
        public int HpRemains;
    }

    /// <summary>
    /// One attack made by the character on a slot.
    /// </summary>
    public abstract class CombatPerSlotResult
    {
        public CombatCharacterResult Attacker;
    }

    /// <summary>
    /// A character striking a leader.
    /// </summary>
    public class CombatPerSlotLeaderResult : CombatPerSlotResult
    {
        public CombatLeaderResult Leader;
    }

    /// <summary>
    /// A character striking a character, and the defender's counter.
    /// </summary>
    public class CombatPerSlotCharacterResult : CombatPerSlotResult
    {
        public CombatCharacterResult Defender;
    }

    /// <summary>
    /// The outcome of a fight, foreseen without playing it.
    /// </summary>
    public class CombatSimulationInfo
    {
        public int AttackerDamage;
        public int DefenderDamage;
        public bool IsAttackerDead;
        public bool IsDefenderDead;
    }
}
