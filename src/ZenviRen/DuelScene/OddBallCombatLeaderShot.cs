/*
 * Builds a skill leader attack from a start effect on the attacker and a message carrying the
 * attacker slot, defender and presentation data.
 */
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;


namespace ZenviRen.DuelScene
{
    public class OddBallCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public CombatTargetData Defender;
    }

    public class OddBallCombatLeaderShot : SkillCombatShotBase
    {
        public OddBallCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            var timing = data.Timing;
            TriggerMessage.PlayPrefab(messages, timing["EffectStartTime"], attacker, data.Prefab["Start"]);

            // No hit prefab is queued here; the hit time is reported separately through
            // GetHitTiming.
            messages.Add(duration, new OddBallCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Defender = defender,
                Data = data,
            });
        }

        /// <summary>
        /// Uses HitStartTime from the data as the hit time.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
