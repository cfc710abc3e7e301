using System;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Makes the shot of one attack: the attacker's card presentation data for its target (a
    /// character or a leader) names the combat shot class (ShotName) and its timings; with no
    /// name, the default shot of the data's type is used.
    /// </summary>
    public class CombatShotFactory : Melvezo.Module
    {
        [Injection]
        private BattlefieldModule battlefieldModule;

        public CombatShotBase CreateShot(CombatPerSlotCharacterResult result)
        {
            var attacker = new CombatTargetData(this.battlefieldModule.GetSlot(result.Attacker.SlotEnum), result.Attacker);
            var defender = new CombatTargetData(this.battlefieldModule.GetSlot(result.Defender.SlotEnum), result.Defender);
            return this.Create(result.Attacker.CardName, CombatDataType.Character, attacker, defender);
        }

        public CombatShotBase CreateShot(CombatPerSlotLeaderResult result, bool isLastAttack)
        {
            var attacker = new CombatTargetData(this.battlefieldModule.GetSlot(result.Attacker.SlotEnum), result.Attacker);
            var defender = new CombatTargetData(this.battlefieldModule.GetLeader(result.Leader.PlayerNo), result.Leader);
            return this.Create(result.Attacker.CardName, CombatDataType.Leader, attacker, defender).SetFinalAttackFlag(isLastAttack);
        }

        /// <summary>
        /// Both characters attack each other, their hits landing together.
        /// </summary>
        public PresentationShotBase CreateEachOtherShot(CombatPerSlotCharacterResult result)
        {
            var attackerSlot = this.battlefieldModule.GetSlot(result.Attacker.SlotEnum);
            var defenderSlot = this.battlefieldModule.GetSlot(result.Defender.SlotEnum);

            var attackerShot = this.Create(result.Attacker.CardName, CombatDataType.Character,
                new CombatTargetData(attackerSlot, result.Attacker), new CombatTargetData(defenderSlot, result.Defender));
            var defenderShot = this.Create(result.Defender.CardName, CombatDataType.Character,
                new CombatTargetData(defenderSlot, result.Defender), new CombatTargetData(attackerSlot, result.Attacker));

            return new CombatEachOtherShot(attackerShot, defenderShot);
        }

        private CombatShotBase Create(string attackerName, CombatDataType target, CombatTargetData attacker, CombatTargetData defender)
        {
            return this.CreateShot(attacker, defender, this.GetCombatPresData(attackerName, target));
        }

        /// <summary>
        /// The attacker's presentation data for its target; a card whose data leaves the target
        /// out attacks as the Default row's cards do.
        /// </summary>
        public CombatPresentationData GetCombatPresData(string attackerName, CombatDataType target)
        {
            return CardDataRepository.GetCardPresentationData(attackerName).GetCombatData(target)
                   ?? CardDataRepository.GetCardPresentationData(null).GetCombatData(target)
                   ?? new CombatPresentationData();
        }

        /// <summary>
        /// The shot that the data names (ShotName), or the default shot of the data's type.
        /// </summary>
        public CombatShotBase CreateShot(CombatTargetData attacker, CombatTargetData defender, CombatPresentationData data)
        {
            var target = defender.IsLeader ? CombatDataType.Leader : CombatDataType.Character;
            if (!data.ShotName.IsNullOrEmpty())
            {
                var shotType = Type.GetType(typeof(CombatShotBase).Namespace + "." + data.ShotName);
                if (shotType != null && typeof(CombatShotBase).IsAssignableFrom(shotType))
                {
                    return (CombatShotBase)Activator.CreateInstance(shotType, data, attacker, defender);
                }

                Debug.LogError($"{data.ShotName}: no combat shot of that name.");
            }

            if (data.Type == CombatPresentationType.Range)
            {
                return target == CombatDataType.Leader
                    ? (CombatShotBase)new CommonRangeCombatLeader(data, attacker, defender)
                    : new DefaultRangeCombat(data, attacker, defender);
            }

            return target == CombatDataType.Leader
                ? (CombatShotBase)new DefaultSkillCombatLeader(data, attacker, defender)
                : new DefaultMeleeCombat(data, attacker, defender);
        }
    }
}
