/*
 * Plays the default leader skill, plus the OnHit prefab on the defender at HitStartTime, which is
 * also the hit timing the default reports.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class HelaSkillCombatLeader : DefaultSkillCombatLeader
    {
        public HelaSkillCombatLeader(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base( data, attacker, defender )
        {
            messages.Add(data.Timing["HitStartTime"], new PlayPrefabCombatMessage() { Prefab = data.Prefab["OnHit"], Target = Defender });
        }
    }
}
