/*
 * Range leader shot like RangeCombatAtPivotShot, except that its optional Start prefab is queued
 * as a plain PlayPrefabCombatMessage on the attacker with no pivot. The Hit prefab always plays on
 * the defender at OnHitStart.
 */
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ShouLaoCombatLeaderShot : RangeCombatShotBase
    {
        public ShouLaoCombatLeaderShot( CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender )
            : base( data, attacker, defender )
        {
            var prefab = data.Prefab;
            var timing = data.Timing;
            // Overwrites AttackStartTime rather than adding to it, before OnFireStart and
            // OnHitStart are read below.
            AttackStartTime = timing.GetOrDefault( "AttackStartTime" );

            // When there is no Start prefab, only the hit is queued.
            if ( prefab.ContainsKey( "Start" ) )
            {
                // OnFireStart is passed as the default for a missing EffectStartTime entry.
                float timingEffectStart = timing.GetOrDefault( "EffectStartTime", OnFireStart );
                messages.Add( timingEffectStart, new PlayPrefabCombatMessage()
                {
                    Target = Attacker,
                    Prefab = prefab[ "Start" ],
                } );
            }

            TriggerMessage.PlayPrefab( messages, OnHitStart, defender, data.Prefab[ "Hit" ] );
        }
    }
}
