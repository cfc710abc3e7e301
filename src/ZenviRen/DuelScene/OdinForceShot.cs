/*
 * Trigger shot with no payload: it queues its message at the start, lasts the basic trigger time
 * and passes null to the trigger base.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class OdinForceMessage : TriggerPresentationMessageBase
    {
    }

    public class OdinForceShot : TriggerShotBase
    {
        public OdinForceShot() : base(null)
        {
            messages.Add(duration, new OdinForceMessage());
            duration += PresentationTimingConstants.TriggerBasic;
        }
    }
}
