using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class FireMultipleProjectileCombatLeaderMessage : CombatLeaderMessageBase {}

    #region Vision
    /// <summary>
    /// 비전 리더 게이지 공격
    /// </summary>    
    public class MultipleProjectileCombatLeaderShot : RangeCombatShotBase
    {
        public MultipleProjectileCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender): 
            base(data, attacker, defender)
        {
            var prefab = data.Prefab;
            var timings = data.Timing;
            // This assignment replaces any AttackStartTime set by the base instead of adding to
            // it. A missing key gives 0. It comes first, so the OnFireStart read below includes it.
            AttackStartTime = timings.GetOrDefault("AttackStartTime", 0f);

            // 빔 시작 연출이 있다면 시작
            if (prefab.ContainsKey("Start"))
            {
                // "EffectStartTime" is optional and falls back to OnFireStart. "Pivot" is optional
                // and is null when absent.
                messages.Add(
                    timings.GetOrDefault("EffectStartTime", OnFireStart), 
                    new PlayPrefabCombatMessage() 
                    { 
                        Target = Attacker, 
                        Prefab = prefab["Start"],
                        Pivot = data.Prefab.GetOrDefault("Pivot", (TriggerPrefab) null)
                    });
            }
        }

        protected override void CreateProjectileMessage(float fireTiming)
        {
            // The base supplies fireTiming. The message addresses the defender's leader.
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
