using EvtaRel.Duel;
using IxmeZa;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;

using Msg = ZenviRen.UI.DeulResult.DuelResultMessage;

namespace ZenviRen.UI.DeulResult
{
	/// <summary>
	/// The result screen of every duel but the ranked and lab arena ones: fills the result UI from
	/// the duel's end, plays its rewards and the leader's voice, and leads on from its buttons:
	/// back to the duel's own screen, to the next duel or stage, or to the same stage again.
	/// </summary>
	public class DuelResultSceneModule : Module
	{
		[Injection] PlayRewardModule playReward;

		/// <summary>
		/// The scene's result UI, which takes the InitializeResultUI message.
		/// </summary>
		[SceneObject("Root/Canvas/ResultUI")] DuelResultUI resultUI;

		readonly MVStateModule.SwitchToDuelResult result;
		readonly DuelType duelType;

		public DuelResultSceneModule(MVStateModule.SwitchToDuelResult result)
		{
			this.result = result;
			duelType = GetDuelType(result);
		}

		/// <summary>
		/// The PVP data name the duel's type; a stage's duel is told by its stage's table.
		/// </summary>
		static DuelType GetDuelType(MVStateModule.SwitchToDuelResult result)
		{
			if (result.PvpData != null)
				return result.PvpData.DuelType;
			if (result.StageData is CampaignStageData)
				return DuelType.CampaignStage;
			if (result.StageData is SpecialMissionData)
				return DuelType.SpecialMission;
			if (result.StageData is OperationData)
				return DuelType.Trial;
			if (result.StageData is EventModeStageData)
				return DuelType.OriginalStory;
			if (result.StageData is InfinityStageData)
				return DuelType.Infinity;
			return DuelType.PVE;
		}

		public override void OnRegistered()
		{
			new Msg.InitializeResultUI
			{
				IsWin = result.IsWin,
				DuelType = duelType,
				StageDataBase = result.StageData,
				PVPData = result.PvpData,
				DuelScenePrarm = result.DsParam,
				CharacterPortraitName = result.MyLeaderName,
				ChallengeResultData = result.ChallengeResultData,
				InfinityResultData = result.InfinityReulstData,
			}.Dispatch();

			playReward.Initialize(result.Rewards);
			playReward.PlayPresentation();

			VoiceHelper.PlayVoice(result.MyLeaderName, result.IsWin ? VoiceHelper.VoiceType.MatchWin : VoiceHelper.VoiceType.MatchLoss);
		}

		[Handler]
		void OnHandle(Msg.GoToMenu msg)
		{
			GoToMenu();
		}

		/// <summary>
		/// The next stage opens on its own screen; PVP looks for the next opponent and practice
		/// starts again.
		/// </summary>
		[Handler]
		void OnHandle(Msg.GoToNextGame msg)
		{
			switch (duelType)
			{
				case DuelType.CampaignStage:
					new MVStateModule.SwitchToWorldmap().Dispatch();
					break;

				case DuelType.SpecialMission:
					new MVStateModule.SwitchToSpecialMission { StageId = result.StageData.ID + 1, isOpenPopup = true }.Dispatch();
					break;

				case DuelType.RandomPVP:
					new MVStateModule.SwitchToMatching(DuelType.RandomPVP).Dispatch();
					break;

				case DuelType.PVE:
				case DuelType.ServerPVE:
					DuelFactory.CreateDuel(result.DsParam.StageId);
					break;

				default:
					GoToMenu();
					break;
			}
		}

		/// <summary>
		/// The lost stage starts again with the current deck.
		/// </summary>
		[Handler]
		void OnHandle(Msg.RetryStage msg)
		{
			switch (duelType)
			{
				case DuelType.CampaignStage:
					DuelFactory.CreateDuel((CampaignStageData)result.StageData);
					break;

				case DuelType.SpecialMission:
					DuelFactory.CreateDuel((SpecialMissionData)result.StageData);
					break;

				case DuelType.Trial:
					DuelFactory.CreateDuel((OperationData)result.StageData);
					break;

				case DuelType.OriginalStory:
					DuelFactory.CreateDuel((EventModeStageData)result.StageData, false);
					break;
			}
		}

		/// <summary>
		/// Back to the screen the duel was started from.
		/// </summary>
		void GoToMenu()
		{
			switch (duelType)
			{
				case DuelType.CampaignStage:
					new MVStateModule.SwitchToWorldmap { InitialStageID = result.StageData.ID }.Dispatch();
					break;

				case DuelType.SpecialMission:
					new MVStateModule.SwitchToSpecialMission { StageId = result.StageData.ID }.Dispatch();
					break;

				case DuelType.Trial:
					new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch();
					break;

				case DuelType.OriginalStory:
					var groupId = ((EventModeStageData)result.StageData).StageGroupId;
					new MVStateModule.SwitchToEventMode { StageGroupId = groupId, IsDailyEvent = EventModeDataRepository.GetStageGroupData(groupId).IsDaily }.Dispatch();
					break;

				case DuelType.Infinity:
					new MVStateModule.SwitchToState(MVStateModule.State.Infinity).Dispatch();
					break;

				case DuelType.Challenge:
					new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation).Dispatch();
					break;

				case DuelType.PVE:
				case DuelType.ServerPVE:
				case DuelType.RandomPVP:
					new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch();
					break;

				case DuelType.SlotPVE:
				case DuelType.SlotPVP:
					new MVStateModule.SwitchToState(MVStateModule.State.Laboratory).Dispatch();
					break;

				default:
					new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
					break;
			}
		}
	}
}
