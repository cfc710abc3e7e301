/*
 * Trigger shot with no payload: it queues its message at the start, lasts the basic trigger time
 * and passes null to the trigger base.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class HeimdallsClairvoyanceMessage : TriggerPresentationMessageBase
    {
    }

    public class HeimdallsClairvoyanceShot : TriggerShotBase
    {
        public HeimdallsClairvoyanceShot() : base(null)
        {
            messages.Add(duration, new HeimdallsClairvoyanceMessage());
            duration += PresentationTimingConstants.TriggerBasic;
        }
    }
}
