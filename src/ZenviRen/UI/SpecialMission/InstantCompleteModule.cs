/*
 * Spends instant-completion tickets on a special mission stage. The handler passes the stage and
 * count to the story module, and its completion callback builds the rewards and opens the result
 * popup.
 */
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.UI.SpecialMission
{
	public class InstantCompleteModule : Module
	{
		[Injection] private StoryModule storyModule = null;
		[Injection] private RewardModule rewardModule = null;

		[Handler]
		private void Handler(UseInstantTicket msg)
		{
			int stageID = msg.StageID;
			int ticketCount = msg.Count;
			// The difficulty is looked up from the stage ID, so the message only needs to carry
			// the ID and the ticket count.
			storyModule.UseInstantTicket(DuelType.SpecialMission, SpecialMissionDataManager.GetStageDifficultyByID(stageID), stageID, ticketCount, () =>
			{
				var missionData = SpecialMissionDataManager.MissionDataTable[stageID];
				// A won duel-end message is built here so the regular stage reward generator can
				// produce rewards without a duel being played.
				var duelEndMsg = new DuelSceneEndModule.DuelEndMessage()
				{
					DuelType = DuelType.SpecialMission,
					IsWin = true,
				};
				var rewardList = rewardModule.GenerateStageReward(duelEndMsg, missionData).Rewards;
				new ModalModule.OpenInstantCompleteResultPopup
				{
					StageID = stageID,
					RewardList = rewardList,
				}.Dispatch();
			});
		}

		public class UseInstantTicket : MessageBase
		{
			public int StageID;
			public int Count;
		}
	}
}
