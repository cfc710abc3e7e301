/*
 * Plays a two-step energy effect: the light-up on the leader at time zero, then the light-down on
 * the target slots 0.3 s later. The whole shot lasts 0.836 s.
 */
namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using ZenviRen.Presentation;
	using EvtaRel;

	public class CommonEnergyLightUpMessage : PresentationMessageBase
	{
		public Leader Leader;
		public bool IsMyLeader;
	}
	
	public class CommonEnergyLightDownMessage : PresentationMessageBase
	{
		public List<Slot> Targets;
		public bool IsMyLeader;
	}
	
	internal class CommonEnergyLightDownShot : PresentationShotBase
	{
		public CommonEnergyLightDownShot(Leader leader, List<Slot> targets, bool isMyLeader)
		{
			// Gap between the light-up and the light-down.
			float consumeTime = 0.3f;
			// Time held after the light-down before the shot ends.
			float backstepTime = 0.536f;
			
			this.messages.Add(this.duration, new CommonEnergyLightUpMessage { Leader = leader, IsMyLeader = isMyLeader });
			this.duration += consumeTime;

			this.messages.Add(this.duration, new CommonEnergyLightDownMessage { IsMyLeader = isMyLeader, Targets = targets});
			this.duration += backstepTime;
		}
	}
}
