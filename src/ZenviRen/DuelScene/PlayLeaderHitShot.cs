/*
 * Plays the hit reaction on a player's leader and extends the shot by the configured leader hit
 * duration.
 */
using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class PlayLeaderHitShot : PresentationShotBase
	{
		public PlayLeaderHitShot(PlayerNo playerNo)
		{
			messages.Add(duration, new HitLeaderMessage() { Player = playerNo });
			duration += PresentationDataRepository.Data.Leader.LeaderHitDuration;
		}
	}
}
