/*
 * Two shots for a player's resources: one sends the new count with the change and the slot it came
 * from, the other the new maximum, and each lasts its own fixed timing.
 */
using EvtaRel;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The player's resource count changes; gained resources fly from their slot (none: -1) to the
    /// board first.
    /// </summary>
    public class SetPlayerResourceCountShot : PresentationShotBase
    {
        public SetPlayerResourceCountShot(PlayerNo playerNo, int resultResourceCount, int changeResourceCount, SlotEnum? fromSlotEnum, bool isMuteGetResourceVoice)
        {
            // A null slot is sent as -1, any other slot as its enum value; the voice-mute flag
            // goes in IsBattleLineAttack.
            messages.Add(duration, new SetLeaderResourceMessage
            {
                Player = playerNo,
                ResultResourceCount = resultResourceCount,
                ChangeResourceCount = changeResourceCount,
                FromSlotEnum = fromSlotEnum.HasValue ? (int)fromSlotEnum.Value : -1,
                IsBattleLineAttack = isMuteGetResourceVoice,
            });
            // The duration is added after the message, so the message plays at the shot's start
            // and the shot then waits this long.
            duration += PresentationTimingConstants.SetResourceDuration;
        }
    }

    public class SetPlayerMaxResourceCountShot : PresentationShotBase
    {
        public SetPlayerMaxResourceCountShot(PlayerNo playerNo, int maxResourceCount)
        {
            messages.Add(duration, new SetLeaderMaxResourceMessage { Player = playerNo, MaxResourceCount = maxResourceCount });
            duration += PresentationTimingConstants.SetResourceMaxDuration;
        }
    }
}
