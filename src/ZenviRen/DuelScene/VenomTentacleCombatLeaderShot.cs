/*
 * Builds a skill leader attack that queues one message aimed at the defender's center position and
 * a hit effect at HitStartTime.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class VenomTentacleCombatLeaderShot : SkillCombatShotBase
    {
        public VenomTentacleCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            // The center position is a copy taken at construction; for a leader it is the
            // billboard position.
            messages.Add(duration, new VenomTentacleCombatLeaderMessage
            {
                From = attacker.GetSlot(),
                Data = data,
                TargetPosition = defender.GetCenterPosition(),
            });
            TriggerMessage.PlayPrefab(messages, Data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
