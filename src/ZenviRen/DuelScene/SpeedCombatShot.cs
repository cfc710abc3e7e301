/*
 * Builds a melee attack with a billboard start effect, a speedline aimed from attacker to
 * defender, a hit effect, and an added start delay.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class SpeedCombatShot : MeleeCombatShotBase
    {
        public SpeedCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            TriggerMessage.PlayPrefab(messages, Timing["EffectStartTime"], attacker, Prefab["Start"], obj =>
            {
                MainTextureTargetContainer.Apply(obj, attacker.Name, "billboard");
            });

            TriggerMessage.PlayPrefab(messages, Timing["SpeedlineStartTime"], attacker, Prefab["Speedline"], obj =>
            {
                // Both positions are read when the callback runs, not at construction.
                var from = attacker.GetTargetPosition();
                var to = defender.GetTargetPosition();

                var helper = obj.GetComponent<EffectRotationHelper>();
                helper.Process(from, to);
            });

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, Prefab["Hit"]);

            // The setter adds this delay to the phase times that Build reads.
            AttackStartTime += Timing["AttackStartTime"];
        }
    }
}
