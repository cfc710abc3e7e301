/*
 * When its clip starts, it finds the source and target characters on the duel battlefield. It
 * builds a presentation shot from the factory's data for the source character and the configured
 * combat type, then queues the shot on the owning SchedulerTrack. When the clip pauses, the
 * track's scheduler is cleared. Initialize must run before play, because both callbacks use the
 * stored track.
 */
using ZenviRen.DuelScene;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class CombatShotBehaviour : PlayableBehaviour
    {
        private SchedulerTrack track;
        private SlotEnum sourceSlotEnum;
        private SlotEnum targetSlotEnum;
        private CombatDataType combatDataType;
        private bool isLeaderTarget;

        public void Initialize(SchedulerTrack track_, SlotEnum sourceSlotEnum_, SlotEnum targetSlotEnum_, CombatDataType combatDataType_, bool isLeaderTarget_)
        {
            this.track = track_;
            this.sourceSlotEnum = sourceSlotEnum_;
            this.targetSlotEnum = targetSlotEnum_;
            this.combatDataType = combatDataType_;
            this.isLeaderTarget = isLeaderTarget_;
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            // Clears every shot in the track's scheduler context, not only the shot this clip
            // added.
            track.ClearScheduler();
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            var duelModule = GameSystem.FindModule<DuelModule>();
            if (duelModule == null)
                return;

            var battlefield = duelModule.Duel.Battlefield;
            var sourceSlot = battlefield.GetSlot(this.sourceSlotEnum);
            var sourceChar = sourceSlot.GetCharacter();
            if (sourceChar == null)
            {
                Debug.LogWarningFormat("Source: {0} 에는 캐릭터가 없습니다.", this.sourceSlotEnum);
                return;
            }

            var targetSlot = battlefield.GetSlot(this.targetSlotEnum);
            var targetChar = targetSlot.GetCharacter();
            // A leader target needs no character in the target slot, because targetData then comes
            // from OpponentLeader.
            if (targetChar == null && !this.isLeaderTarget)
            {
                Debug.LogWarningFormat("Target: {0} 에는 캐릭터가 없습니다.", this.targetSlotEnum);
                return;
            }

            var battlefieldModule = GameSystem.FindModule<BattlefieldModule>();
            // Combat data is built from BattlefieldModule slots, while the presence checks above
            // used the DuelModule battlefield.
            var sourceData = new CombatTargetData(battlefieldModule.GetSlot(this.sourceSlotEnum));
            CombatTargetData targetData = null;
            if (isLeaderTarget)
                targetData = new CombatTargetData(battlefieldModule.OpponentLeader);
            else
                targetData = new CombatTargetData(battlefieldModule.GetSlot(this.targetSlotEnum));
            var factory = GameSystem.FindModule<CombatShotFactory>();
            // Presentation data is keyed by the source character's name together with the combat
            // type.
            var presData = factory.GetCombatPresData(sourceChar.Name, this.combatDataType);
            var shot = factory.CreateShot(sourceData, targetData, presData);
            this.track.AddShot(shot);
        }
    }
}
