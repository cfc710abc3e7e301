/*
 * Builds a skill leader attack as a start effect on the attacker, a grid message at FireStartTime
 * carrying the attacker slot and defender, and two hit effects on the defender.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class GridCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public CombatTargetData Defender;
    }

    public class GridCombatLeaderShot : SkillCombatShotBase
    {
        public GridCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            // Every timing and prefab key here is read with the indexer, so each must exist in the
            // data.
            TriggerMessage.PlayPrefab(messages, Timing["EffectStartTime"], attacker, Prefab["Start"]);

            messages.Add(Timing["FireStartTime"], new GridCombatLeaderMessage()
            {
                Data = data,
                From = attacker.GetSlot(),
                Defender = defender,
            });

            TriggerMessage.PlayPrefab(messages, Timing["HitStartTime"], defender, Prefab["Hit1"]);
            TriggerMessage.PlayPrefab(messages, Timing["HitStartTime"], defender, Prefab["Hit2"]);
        }

        /// <summary>
        /// Reports HitStartTime from the data as the hit time instead of OnHitStart.
        /// </summary>
        public override float GetHitTiming()
        {
            return Timing["HitStartTime"];
        }
    }
}
