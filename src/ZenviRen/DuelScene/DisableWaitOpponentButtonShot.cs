/*
 * Two zero-length shots that post the show and disable messages nested in
 * ShowWaitOpponentMessageModule.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;

	internal class ShowWaitOpponentShot : PresentationShotBase
	{
		public ShowWaitOpponentShot()
		{
			this.messages.Add(this.duration, new ShowWaitOpponentMessageModule.ShowOpponentWaitMessage());
		}
	}
	
	internal class DisableWaitOpponentShot : PresentationShotBase
	{
		public DisableWaitOpponentShot()
		{
			this.messages.Add(this.duration, new ShowWaitOpponentMessageModule.DisableOpponentWaitMessage());
		}
	}
}
