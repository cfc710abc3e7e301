/*
 * Melee swing. AttackStartTime grows by a timing entry read through GetOrDefault, and every prefab
 * whose key contains Start plays on the attacker at EffectStartTime. A swing message then goes
 * toward the defender at SwingStartTime, and the Hit prefab lands at OnHitStart.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [캡틴아메리카]
    /// 일반화 방식 
    /// 안타고니스트 CLOSED_BOX 중 하나
    /// </summary>
    public class SwingCombatShot : MeleeCombatShotBase
    {
        public SwingCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
			AttackStartTime += data.Timing.GetOrDefault( "AttackStartTime");

			foreach ( string key in data.Prefab.Keys )
			{
				if ( key.Contains( "Start" ) )
				{
					// The pivot is looked up again for each matching key with the same result
					// every time, and it is null when there is no Pivot key.
					TriggerPrefab pivot = data.Prefab.ContainsKey( "Pivot" ) ? data.Prefab[ "Pivot" ] : null;

					float timingEffectStart = data.Timing.GetOrDefault( "EffectStartTime" );
					TriggerMessage.PlayPrefabAt( messages, timingEffectStart, Attacker, data.Prefab[ key ], pivot );
				}
			}

            messages.Add(data.Timing["SwingStartTime"], new SwingCombatMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
