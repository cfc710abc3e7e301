/*
 * Default leader skill presentation. Keys containing Start play on the attacker at
 * EffectStartTime, and keys containing Hit play on the defender at HitEffectStartTime without the
 * pivot.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class DefaultSkillCombatLeader : SkillCombatShotBase
    {
        public DefaultSkillCombatLeader(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base( data, attacker, defender )
        {
            // Prefab으로 이펙트 출력.
            TriggerPrefab pivot = data.Prefab.ContainsKey("Pivot") ? data.Prefab["Pivot"] : null;
            foreach (string key in data.Prefab.Keys)
            {
                //이펙트
                if (key.Contains("Start"))
                {
                    messages.Add(data.Timing.GetOrDefault("EffectStartTime", 0f), new PlayPrefabCombatMessage() { Prefab = data.Prefab[key], Target = Attacker, Pivot = pivot });
                }

                //타격 이펙트
                if (key.Contains("Hit"))
                {
                    // HitEffectStartTime is read with the indexer, without the fallback the start
                    // time gets, so data with a Hit prefab needs it.
                    messages.Add(data.Timing["HitEffectStartTime"], new PlayPrefabCombatMessage() { Prefab = data.Prefab[key], Target = Defender });
                }
            }
        }

        /// <summary>
        /// Callers align on this hit timing, which is taken straight from HitStartTime instead of
        /// the base calculation.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
