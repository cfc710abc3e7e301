/*
 * Whiplash melee shot. It turns off the start blink and queues one message at the current duration
 * with the target position and whether the defender is a leader. The hit prefab plays at
 * OnHitStart.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region Whiplash
    /// <summary>
    /// [Whiplash] 패턴, 전용 함수 실행
    /// </summary>
    public class WhiplashCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
        public bool IsLeader;
    }
    public class WhiplashCombatShot : MeleeCombatShotBase
    {
        public WhiplashCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            // UseStartBlink is cleared before any message is queued.
            UseStartBlink = false;
            // IsLeader is copied from the defender so that one message type covers both leader and
            // character targets.
            messages.Add(duration, new WhiplashCombatMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data,
                IsLeader = defender.IsLeader,
            });
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
    #endregion
}
