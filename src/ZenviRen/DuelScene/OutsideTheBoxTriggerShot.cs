/*
 * Defines a trigger shot whose constructor queues two messages at the shot's current time: an
 * InputLock with Value true, and an OutsideTheBoxTriggerMessage. That message holds the trigger
 * data, the side flag and battle-log text from BattleLogFactory.Trigger. The constructor then
 * lengthens the shot by the trigger's duration. A separate card message pairs trigger data with a
 * card GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRenPresentationMessageBase = ZenviRen.Presentation.PresentationMessageBase;

namespace ZenviRen.DuelScene
{
    public class OutsideTheBoxTriggerMessage : ZenviRenPresentationMessageBase
    {
        public TriggerPresentationData Trigger = null;

        public bool IsOpponent = false;
        public string MsgText = string.Empty;
    }

    public class OutsideTheBoxTriggerShot : TriggerShotBase
    {
        public OutsideTheBoxTriggerShot(TriggerPresentationData trigger, string sourceName, bool isOpponent) : base(trigger)
        {
            messages.Add(duration, new InputLock()
            {
                Value = true
            });
            
            messages.Add(duration, new OutsideTheBoxTriggerMessage()
            {
                Trigger = trigger,
                IsOpponent = isOpponent,
                MsgText = BattleLogFactory.Trigger(sourceName, new List<EvtaRel.Duel.TargetInfo>()) // 아웃사이드더박스는 별도 나와야해서 딱히 타겟 정보 넣을 필요 없음
            });

            // The shot is extended only after both adds, so both messages keep the old time.
            // Starting at 0 with trigger.Duration 1.5, both messages sit at 0 and the shot ends at
            // 1.5.
            duration += trigger.Duration;
        }
    }

    public class OutsideTheBoxTriggerCardMessage : ZenviRenPresentationMessageBase
    {
        public TriggerPresentationData Trigger = null;
        /// <summary>
        /// The card that turns face down.
        /// </summary>
        public GameObject CardObject;
    }
}
