using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Nightmare's leader strikes the other leader, whose HP falls to half.
    /// </summary>
    public class NightmareSetLeaderHpHalfTriggerShot : TriggerShotBase
    {
        public NightmareSetLeaderHpHalfTriggerShot(TriggerPresentationData trigger, Leader from, Leader target) : base(trigger)
        {
            messages.Add(duration, new NightmareSetLeaderHpHalfTriggerMessage { Trigger = trigger, From = from, Target = target });
            duration += trigger.Duration;
        }
    }
}
