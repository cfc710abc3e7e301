/*
 * Leader-battle beam skill that queues a message aimed at the defender's center position at
 * ShootStartTime, and the Hit prefab at HitStartTime.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [데스트로이어]
    /// 투사체빔 리더 전투
    /// </summary>
    public class DestroyerCombatShot : SkillCombatShotBase
    {
        public DestroyerCombatShot( CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender )
            : base( data, attacker, defender )
        {
            messages.Add( data.Timing[ "ShootStartTime" ], new DestroyerCombatMessage
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetCenterPosition(),
                Data = data,
            } );

            // This uses the HitStartTime entry rather than OnHitStart, so the hit effect lands
            // exactly at the time GetHitTiming reports.
            TriggerMessage.PlayPrefab( messages, data.Timing[ "HitStartTime" ], defender, data.Prefab[ "Hit" ] );
        }

        public override float GetHitTiming()
        {
            return Data.Timing[ "HitStartTime" ];
        }
    }
}
