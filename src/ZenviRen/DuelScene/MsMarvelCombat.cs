/*
 * Melee fist attack. At FistAppearStartTime it queues an attack-side trigger message carrying the
 * timing and prefab tables, the attacker's slot and the defender's target position, and the Hit
 * prefab plays on the defender at OnHitStart.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [로보]
    /// 마블 전투 - 주먹정조준
    /// </summary>
    public class MsMarvelCombat : MeleeCombatShotBase
    {
        public MsMarvelCombat(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            messages.Add(data.Timing["FistAppearStartTime"], new MsMarvelAttackSideTriggerMessage()
            {
                Timing = this.Data.Timing,
                Prefab = this.Data.Prefab,
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition()
            });

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
