/*
 * Defines a bind message and the trigger shot that builds it. The shot's constructor queues one
 * message at the shot's current time, carrying the card Transform, trigger data, and source and
 * target card IDs. It then extends the shot by the trigger's duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 이걸 리시브하면 트리거 샷 생성한다.
    /// </summary>
    public class SpiderManBindCardTriggerMessage : PresentationMessageBase
    {
        public Transform CardTransform = null;
        public TriggerPresentationData Trigger = null;
        public int SourceCardID = 0;
        public int TargetCardID = 0;
    }

    public class SpiderManBindCardTriggerShot : TriggerShotBase
    {
        public SpiderManBindCardTriggerShot(TriggerPresentationData trigger, Transform cardTransform, int sourceCardID, int targetCardID) : base(trigger)
        {
            messages.Add(this.duration, new SpiderManBindCardTriggerMessage
            {
                CardTransform = cardTransform,
                Trigger = trigger,
                SourceCardID = sourceCardID,
                TargetCardID = targetCardID,
            });

            // Runs after the add, so the message starts where the shot began. A null trigger
            // throws NullReferenceException on this line.
            duration += trigger.Duration;
        }
    }
}
