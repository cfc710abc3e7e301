using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    #region sabertooth_leader
    /// <summary>
    /// 세이버투스 리더 공격
    /// </summary>    
    public class ThrowMultipleKnifeCombatLeaderShot : RangeCombatShotBase
    {
        public ThrowMultipleKnifeCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender):
            base(data, attacker, defender)
        {
            var prefab = data.Prefab;
            var timings = data.Timing;
            // This assignment replaces the base value instead of adding to it. It is 0 when the
            // key is missing. It comes first, so the OnFireStart read below includes it.
            AttackStartTime = timings.GetOrDefault("AttackStartTime", 0f);

            // 빔 시작 연출이 있다면 시작
            if (prefab.ContainsKey("Start"))
            {
                // The same fallbacks apply: no "EffectStartTime" means OnFireStart is used, and no
                // "Pivot" means null.
                float time = timings.GetOrDefault("EffectStartTime", OnFireStart);
                messages.Add(time, new PlayPrefabCombatMessage()
                {
                    Target = Attacker, 
                    Prefab = prefab["Start"],
                    Pivot = data.Prefab.GetOrDefault("Pivot", (TriggerPrefab) null)
                });
            }
        }
        /// <summary>
        /// Unlike most leader shots here, the hit timing comes from OnHitStart, not from a timing
        /// key.
        /// </summary>
        public override float GetHitTiming()
        {
            return OnHitStart;
        }
        /// <summary>
        /// Uses the same message type as the multiple-projectile leader shot.
        /// </summary>
        protected override void CreateProjectileMessage(float fireTiming)
        {
            messages.Add(fireTiming, new FireMultipleProjectileCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Leader = Defender.GetLeader(),
                Data = Data
            });
        }
    }
    #endregion
}
