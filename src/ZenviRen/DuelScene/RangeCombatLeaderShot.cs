/*
 * Range leader shot that plays the Start prefab on the attacker at the duration reached so far,
 * and the Hit prefab on the defender at OnHitStart.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [헐크]
    /// 범위조사형 리더 전투
    /// </summary>
    public class RangeCombatLeaderShot : RangeCombatShotBase
    {
        public RangeCombatLeaderShot( CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender )
            : base( data, attacker, defender )
        {
            TriggerMessage.PlayPrefab( messages, duration, attacker, data.Prefab["Start"] );
            TriggerMessage.PlayPrefab( messages, OnHitStart, defender, data.Prefab["Hit"] );
        }
    }
}
