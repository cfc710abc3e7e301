/*
 * Ultron skill shot. It queues one message at ShootStartTime aimed at the defender's center point,
 * and the hit prefab at HitStartTime. Both times are absolute keys from the timing table, and
 * GetHitTiming returns the same HitStartTime, so the reported hit matches the prefab.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [Ultron] 쉐이더 연출 포함, 맞췄는 지는 서버 응답을 기다림
    /// <see cref="UltronCombatMessageTrigger"/>
    /// <see cref="UltronCombatMessageTriggerExtensions"/>
    /// </summary>
    #region Ultron
    public class UltronCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
    public class UltronCombatShot : SkillCombatShotBase
    {
        public UltronCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            // The message is keyed by ShootStartTime rather than the base's duration, so its start
            // is set entirely by the data.
            messages
                .Add(data.Timing["ShootStartTime"], new UltronCombatMessage()
                {
                    From = attacker.GetSlot(),
                    TargetPosition = defender.GetCenterPosition(), 
                    Data = data,
                });
            
            TriggerMessage.PlayPrefab(messages, data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
