/*
 * Ebony Maw leader skill built only from prefabs. It plays a start effect on the attacker at its
 * Pivot and two defender hit effects at separate timing keys, then extends the shot by the data's
 * Duration.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region EbonyMaw
    /// <summary>
    /// [EbonyMaw] 패턴
    /// [DefaultSkill] 을 응용
    /// hit시 타겟의 피격 이펙트 및 피격 Timeline 실행
    /// </summary>
    public class EbonyMawCombatLeaderShot : SkillCombatShotBase
    {
        public EbonyMawCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) 
            : base(data, attacker, defender)
        {
            var prefab = data.Prefab;
            var timings = data.Timing;
            TriggerMessage.PlayPrefabAt(messages, timings["EffectStartTime"], 
                attacker, data.Prefab["Start"], prefab["Pivot"]);

            // Hit1 follows HypnosisStartTime and Hit2 follows HitStartTime; only Hit2 matches
            // GetHitTiming.
            TriggerMessage.PlayPrefab(messages, timings["HypnosisStartTime"], defender, data.Prefab["Hit1"]);
            TriggerMessage.PlayPrefab(messages, timings["HitStartTime"], defender, data.Prefab["Hit2"]);
            duration += data.Duration;
        }
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
