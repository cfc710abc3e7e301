/*
 * Queues one leader-change message at the shot's start with the player, opponent flag, leader name
 * and description key. No length is added, so shots that follow start together with it.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class ChangeLeaderShot : PresentationShotBase
    {
        public ChangeLeaderShot(PlayerNo playerNo_, string leaderName_, bool isOpponent, string leaderDescKey)
        {
            messages.Add(duration, new ChangeLeaderMessage()
            {
                PlayerNo = playerNo_,
                IsOpponent = isOpponent,
                LeaderName = leaderName_,
                LeaderDescKey = leaderDescKey
            });
        }
    }
}
