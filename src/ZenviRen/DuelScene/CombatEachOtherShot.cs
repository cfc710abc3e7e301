/*
 * Plays the attacker and defender shots together so their hits land at the same moment; each shot
 * is offset by the gap between its own hit timing and the later one.
 */
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class CombatEachOtherShot : PresentationShotBase
    {
        public CombatEachOtherShot(CombatShotBase attackerShot, CombatShotBase defenderShot)
        {
            float hitTiming = Mathf.Max(attackerShot.GetHitTiming(), defenderShot.GetHitTiming());

            // Example: hits at 0.3 and 0.5 start the attacker at 0.2 and the defender at 0. The
            // shot then lasts the larger of the two Merge results.
            float attackerDuration = Merge(attackerShot, hitTiming - attackerShot.GetHitTiming());
            float defenderDuration = Merge(defenderShot, hitTiming - defenderShot.GetHitTiming());

            float combatTime = Mathf.Max(attackerDuration, defenderDuration);

            duration += combatTime;
        }
    }
}
