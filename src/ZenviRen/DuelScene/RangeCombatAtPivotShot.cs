/*
 * Range shot that optionally plays the Start prefab on the attacker and always plays the Hit
 * prefab on the defender at OnHitStart. AttackStartTime and EffectStartTime are read through
 * GetOrDefault.
 */
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class RangeCombatAtPivotShot : RangeCombatShotBase
    {
        public RangeCombatAtPivotShot( CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender )
            : base( data, attacker, defender )
        {
            var prefab = data.Prefab;
            var timing = data.Timing;
            // Set first, so the OnFireStart and OnHitStart read below include it.
            AttackStartTime = timing.GetOrDefault( "AttackStartTime" );
            // When there is no Start prefab, only the hit is queued.
            if ( prefab.ContainsKey( "Start" ) )
            {
                // OnFireStart is passed as the default for a missing EffectStartTime entry.
                float timingEffectStart = timing.GetOrDefault( "EffectStartTime", OnFireStart );
                TriggerPrefab pivot = data.Prefab.GetOrDefault( "Pivot" );
                TriggerMessage.PlayPrefabAt( messages, timingEffectStart, attacker, prefab[ "Start" ], pivot );
            }

            TriggerMessage.PlayPrefab( messages, OnHitStart, defender, data.Prefab[ "Hit" ] );
        }
    }
}
