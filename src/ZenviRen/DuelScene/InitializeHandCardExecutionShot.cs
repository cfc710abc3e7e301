/*
 * Deals the starting hand by appending an AddMyCardShot with a library count of 12, so the last
 * card shows 12.
 */
namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;

	internal class InitializeHandCardExecutionShot : PresentationShotBase
	{
		public InitializeHandCardExecutionShot(List<CardDesc> handCardList)
		{
			this.Append<AddMyCardShot>(new AddMyCardShot(handCardList, 12));
		}
	}
}
