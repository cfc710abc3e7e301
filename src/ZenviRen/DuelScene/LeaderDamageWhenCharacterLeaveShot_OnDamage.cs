/*
 * Queues one leader-damage message from a slot to a leader, with no start effect. Duration is
 * advanced by the trigger's overall Duration rather than by a timing-table entry.
 */
using Newtonsoft.Json;
using EvtaRel.Duel;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LeaderDamageWhenCharacterLeaveShot_OnDamage : TriggerShotBase
    {
        public LeaderDamageWhenCharacterLeaveShot_OnDamage(TriggerPresentationData trigger, Slot from, Leader target) : base(trigger)
        {
            messages.Add(duration, new LeaderDamageWhenCharacterLeaveMessage_OnDamage()
                {
                    Trigger = trigger,
                    From = from,
                    Leader = target,
                }
            );

            duration += trigger.Duration;
        }
    }
}
