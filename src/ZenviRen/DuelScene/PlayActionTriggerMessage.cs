/*
 * Presentation message that pairs a target slot with a callback taking a Slot. The constructor
 * only stores both.
 */
using ZenviRen.Presentation;
using System;

namespace ZenviRen.DuelScene
{
    public class PlayActionTriggerMessage : PresentationMessageBase
    {
        public Slot Target;
        public Action<Slot> Action;
        public PlayActionTriggerMessage(Slot target, Action<Slot> action)
        {
            Target = target;
            Action = action;
        }
    }
}
