/*
 * Two spot attack shots share this file. The character version, on the melee base, queues its
 * message at HandStartTime with both the attacker and defender slots. The leader version, on the
 * skill base, queues its message at the current duration, aimed at the defender's leader. Both
 * play the hit prefab at HitStartTime and return that same key from GetHitTiming.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region SpotCombatCharacter
    /// <summary>
    /// [SpotCombatCharacter] 패턴, Hit 별도 트리거
    /// </summary>
    public class SpotCombatCharacterMessage : PresentationMessageBase
    {
        public Slot From;
        /// <summary>
        /// This is the defender's slot, because this version aims at a character rather than a
        /// leader.
        /// </summary>
        public Slot Target;
        public CombatPresentationData Data;
    }
    public class SpotCombatCharacterShot : MeleeCombatShotBase
    {
        public SpotCombatCharacterShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            messages.Add(data.Timing["HandStartTime"], new SpotCombatCharacterMessage()
            {
                From = attacker.GetSlot(),
                Target = defender.GetSlot(),
                Data = data
            });

            TriggerMessage.PlayPrefab(messages, data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
    #region SpotCombatLeader
    /// <summary>
    /// [SpotCombatLeader] 패턴, Hit 별도 트리거
    /// </summary>
    public class SpotCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public CombatPresentationData Data;
    }
    public class SpotCombatLeaderShot : SkillCombatShotBase
    {
        public SpotCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            // The message is queued at duration, but duration is not extended afterwards, unlike
            // in the Black Bolt and Quake leader shots.
            messages.Add(duration, new SpotCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Leader = defender.GetLeader(),
                Data = data
            });
            
            TriggerMessage.PlayPrefab(messages, Data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
