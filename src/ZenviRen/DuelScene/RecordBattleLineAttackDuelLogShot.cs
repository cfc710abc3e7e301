namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using ZenviRen.Presentation;
	using EvtaRel;

	/// <summary>
	/// Records a log entry; adds no duration.
	/// </summary>
	public class RecordBattleLineAttackDuelLogShot : PresentationShotBase
	{
		public RecordBattleLineAttackDuelLogShot(PlayerNo playerNo, bool isMyLeader, List<string> characterNameList, int damage)
		{
			this.messages.Add(this.duration, new RecordBattleLineAttackDuelLogMessage {PlayerNo = playerNo, IsMyLeader = isMyLeader, CharacterNameList = characterNameList, Damage = damage});
		}
	}
}
