/*
 * Default melee presentation. Each prefab key containing Start plays on the attacker at
 * EffectStartTime, and each key containing Hit plays on the defender at the hit start plus
 * HitDelay. A Pivot prefab, if present, is passed to both.
 */
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class DefaultMeleeCombat : MeleeCombatShotBase
    {
        public DefaultMeleeCombat(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base( data, attacker, defender )
        {
            // The base attack start is shifted by this data's AttackStartTime, or by 0 when that
            // timing is absent.
            AttackStartTime += data.Timing.GetOrDefault("AttackStartTime", 0f);

            // Prefab으로 이펙트 출력.
            TriggerPrefab pivot = data.Prefab.ContainsKey("Pivot") ? data.Prefab["Pivot"] : null;
            // A key containing both Start and Hit queues both effects.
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
                    messages.Add(OnHitStart + data.Timing.GetOrDefault("HitDelay", 0f), new PlayPrefabCombatMessage() { Prefab = data.Prefab[key], Target = Defender, Pivot = pivot });
                }
            }
        }
    }
}
