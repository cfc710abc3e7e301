namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using ZenviRen.Presentation;
	using EvtaRel;

	/// <summary>
	/// Records a log entry; adds no duration.
	/// </summary>
	public class RecordDiscardDuelLogShot : PresentationShotBase
	{
		public RecordDiscardDuelLogShot(PlayerNo playerNo, bool isMyLeader, List<string> characterNameList, bool isVisualized)
		{
			this.messages.Add(this.duration, new RecordDiscardDuelLogMessage {PlayerNo = playerNo, IsMyLeader = isMyLeader, IsVisualized = isVisualized, CharacterNameList = characterNameList});
		}
	}
}
