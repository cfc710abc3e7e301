/*
 * Builds a skill leader attack that queues one message with the attacker slot and the defender's
 * target position, plus a hit effect at HitStartTime.
 */
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;


namespace ZenviRen.DuelScene
{
    public class MoonGirlCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }

    public class MoonGirlCombatLeaderShot : SkillCombatShotBase
    {
        public MoonGirlCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            var timing = data.Timing;

            // Queued at the shot's duration as it stands during construction, with the target
            // position copied at that moment.
            messages.Add(duration, new MoonGirlCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });

            TriggerMessage.PlayPrefab(messages, timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        /// <summary>
        /// The hit time comes straight from HitStartTime.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
