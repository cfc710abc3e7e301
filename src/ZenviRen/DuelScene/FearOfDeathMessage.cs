/*
 * Trigger message that carries the slot area it applies to.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class FearOfDeathMessage : TriggerPresentationMessageBase
    {
        public Slot Area;
    }
}
