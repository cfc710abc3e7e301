/*
 * Default ranged presentation: adds the prefab stored under the exact key Hit on the defender at
 * the hit start, and only when that key exists.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class DefaultRangeCombat : RangeCombatShotBase
    {
        public DefaultRangeCombat(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base( data, attacker, defender )
        {
            if (data.Prefab.ContainsKey("Hit"))
            {
                messages.Add(OnHitStart, new PlayPrefabCombatMessage()
                {
                    Target = Defender,
                    Prefab = data.Prefab["Hit"]
                });
            }
        }
    }
}
