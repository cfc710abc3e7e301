/*
 * Request messages dispatched by the battle UI buttons. None of them carries data, so the message
 * type alone tells the receiver which mode or action was chosen.
 */
using EvtaRel;
using Melvezo;
using System.Xml.Serialization;
using ZenviRen.Protocol;
using ZenviRen.UI.Battle;

namespace ZenviRen.UI.Battle
{
	public class BattleMessage
	{

		#region 서버에 요청

		/// <summary>
		/// 특별작전(챕터 스테이지 시작)을 요청
		/// </summary>
		public class GoSpecialMission : MessageBase
		{
		}
		public class GoAIPractice : MessageBase
		{
		}
		public class GoChallenge : MessageBase
		{
		}
		public class GoRandomPVP : MessageBase
		{
		}
		public class GoArena : MessageBase
		{
		}
		public class GoRankPVP : MessageBase
		{
		}
		/// <summary>
		/// Dispatched by ArenaButton's reward button.
		/// </summary>
		public class ReceiveArenaReward : MessageBase
        {

        }
		#endregion
	}
}
