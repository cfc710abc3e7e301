/*
 * Trigger shot with no payload: it queues its message at the start, lasts the basic trigger time
 * and passes null to the trigger base.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LivingFlameMessage : TriggerPresentationMessageBase
    {
    }

    public class LivingFlameShot : TriggerShotBase
    {
        public LivingFlameShot() : base(null)
        {
            messages.Add(duration, new LivingFlameMessage());
            duration += PresentationTimingConstants.TriggerBasic;
        }
    }
}
