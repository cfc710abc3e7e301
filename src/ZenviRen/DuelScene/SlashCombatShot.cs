/*
 * Melee slash. An optional Start prefab plays on the attacker at EffectStartTime and StartPivot, a
 * slash message goes toward the defender at SlashStartTime, and the Hit prefab plays at
 * OnHitStart.
 */
using Melvezo;
using UnityEngine;

using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [캡틴아메리카 일반화 방식]
    /// </summary>
    public class SlashCombatShot : MeleeCombatShotBase
    {
        public SlashCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            if (Prefab.ContainsKey("Start"))
            {
                TriggerMessage.PlayPrefabAt(messages, Timing.GetOrDefault("EffectStartTime"), attacker, Prefab["Start"], Prefab.GetOrDefault("StartPivot"));
            }

            // This adds to the base's AttackStartTime, reading the entry through GetOrDefault, and
            // it runs before OnHitStart is read below.
            AttackStartTime += Timing.GetOrDefault("AttackStartTime");

            messages.Add(data.Timing["SlashStartTime"], new SlashCombatMessage()
            {
                Data = data,
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition()
            });

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
