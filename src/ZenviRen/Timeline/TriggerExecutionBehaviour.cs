/*
 * Timeline behaviour that, when its clip starts, builds a single trigger execution from the
 * configured source and target battlefield slots. It turns that execution into presentation shots
 * and queues them on its scheduler track. Initialize must supply the track and slot settings
 * before playback; TriggerExecutionPlayable does this when it creates the playable. Pausing the
 * clip clears the track's scheduler.
 */
using System.Collections.Generic;

using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using UnityEngine;
using UnityEngine.Playables;
using Melvezo;
using DG.Tweening;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace ZenviRen.Timeline
{
    public class TriggerExecutionBehaviour : PlayableBehaviour
    {
        private SchedulerTrack track;
        private SlotEnum sourceSlotEnum;
        private TriggerType triggerType;
        private ActionType actionType;
        private List<SlotEnum> targetSlotEnums;

        public TriggerExecutionBehaviour()
        {
        }

        public void Initialize(SchedulerTrack track_, SlotEnum sourceSlotEnum_, TriggerType triggerType_, ActionType actionType_, List<SlotEnum> targetSlotEnums_)
        {
            this.track = track_;
            this.sourceSlotEnum = sourceSlotEnum_;
            triggerType = triggerType_;
            actionType = actionType_;
            targetSlotEnums = targetSlotEnums_;
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            track.ClearScheduler();
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Outside a duel there is no DuelModule, and playing the clip does nothing.
            var duelModule = GameSystem.FindModule<DuelModule>();

            if (duelModule == null)
                return;

            var targetInfos = new List<TargetInfo>();
            var cardIds = new Dictionary<int, SlotEnum>();
            var battlefield = duelModule.Duel.Battlefield;
            var sourceSlot = battlefield.GetSlot(sourceSlotEnum);
            var sourceCharacter = sourceSlot.GetCharacter();

            // An empty source slot logs a warning, and no shots are queued.
            if (sourceCharacter == null)
            {
                Debug.LogWarningFormat("{0} 에는 캐릭터가 없습니다.", sourceSlotEnum);
                return;
            }

            // Card IDs map to their slots. The source uses Add, but targets use the indexer, so a
            // target holding the same card ID replaces the source's slot. For repeated target IDs,
            // the last slot wins.
            cardIds.Add(sourceCharacter.CardId, sourceSlotEnum);

            foreach (var slotEnum in targetSlotEnums)
            {
                var targetSlot = battlefield.GetSlot(slotEnum);
                var targetCharacter = targetSlot.GetCharacter();

                if (targetCharacter != null)
                {
                    targetInfos.Add(new TargetInfo(targetCharacter.Owner, slotEnum, targetCharacter.CardId, targetCharacter.Name));
                    cardIds[targetCharacter.CardId] = slotEnum;
                }
                else
                {
                    // An empty target slot still becomes a target, identified only by its player
                    // and slot.
                    targetInfos.Add(new TargetInfo(targetSlot.PlayerNo, slotEnum));
                }
            }

            // No child executions are attached; the execution is owned by the source slot's
            // player.
            var sourceExec = new TriggerExecution(
                sourceCharacter.CardId,
                sourceCharacter.Name,
                triggerType,
                actionType,
                targetInfos,
                cardIds,
                new List<IExecution>(),
                sourceSlot.PlayerNo,
                false
            );

            var presentationInterpreter = GameSystem.FindModule<PresentationInterpreter>();
            // The interpreter is given a list with only this execution; each presentation item it
            // returns becomes one shot on the track, in order.
            var presentationDatas = presentationInterpreter.Interpret(new List<IExecution> { sourceExec });

            foreach (var presentationData in presentationDatas)
            {
                track.AddShot(presentationData);
            }
        }
    }
}
