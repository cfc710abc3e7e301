/*
 * Handles the laboratory scene. On registration it pushes a UI history entry and builds the mode
 * list. InitContents describes three modes. Infinity and SlotPVP are open with no time limit,
 * while LabArena uses the season window and reward state returned by LabArenaModule. All three are
 * sent to LaboratoryUI in an Initialize message once that state has arrived. Each mode's start
 * callback switches to a state or deck editor. Claiming the arena reward rebuilds the list and
 * then opens a rewards popup.
 */
using static ZenviRen.Presentation.SceneTransition;
using EvtaRel.Duel;
using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using System.Collections.Generic;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using SilvervineServerEngine;
using ZenviRen.DeckEditor;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
	public class LaboratorySceneModule : Module
	{
		[Injection]
		LabArenaModule labArenaModule;

		public override void OnRegistered()
		{
			base.OnRegistered();

			UI.UIHistoryModule.PushHistory pushHistory = new UI.UIHistoryModule.PushHistory
			{
				Name = "Laboratory",
				NameKey = "Text/UIHistory/UIHistoryData/Name/Laboratory",
				IsHideBackButton = false,
			};
			pushHistory.Dispatch();

			InitContents(true);
		}

		/// <summary>
		/// Cancelling the caution popup leaves the laboratory and returns to the main menu.
		/// </summary>
		public void ShowCautionPopup()
		{
			ModalModule.OpenCautionEntryPopup openCautionEntryPopup = new ModalModule.OpenCautionEntryPopup
			{
				Description = LocalizationDataRepository.TranslateText(
					"Text/LaboratoryScene/Root/Canvas/NotchSupport/CautionEntryPopup/Contents/Agreement"),
				OnCancel = () =>
				{
					MVStateModule.SwitchToState stateMessage = new MVStateModule.SwitchToState(MVStateModule.State.MainMenu);
					stateMessage.Dispatch();
				}
			};
			openCautionEntryPopup.Dispatch();
		}

		/// <summary>
		/// Pass true only when entering the scene: the wait-finish message that ends the scene
		/// transition is dispatched only in that case, after the UI message has been sent.
		/// </summary>
		public void InitContents(bool isSceneSwitching = false)
		{
			void OnComplete()
			{
				if (isSceneSwitching)
				{
					ManualWaitFinish manualWaitFinish = new ManualWaitFinish();
					manualWaitFinish.Dispatch();
				}
			}

			// A start far in the past and a null end put the button straight into Progress with no
			// countdown and no reward state.
			var infinityModeContents = new LaboratoryContentsData
			{
				DuelType = DuelType.Infinity,
				StartTime = Timestamp.LongTimeAgo,
				EndTime = null,
				IsReward = false,
				IsReceiveReward = false,
				OnClickStart = StartInfinity,
				OnClickReceiveReward = () => { },
			};

			var slotPVPModeContents = new LaboratoryContentsData
			{
				DuelType = DuelType.SlotPVP,
				StartTime = Timestamp.LongTimeAgo,
				EndTime = null,
				IsReward = false,
				IsReceiveReward = false,
				OnClickStart = StartSlotPVP,
				OnClickReceiveReward = () => { },
			};

			// The UI message is built inside the callback, so nothing is shown until the arena
			// season state is known.
			labArenaModule.InitLabArenaState((LabArenaModule.CurrentSeasonStatus seasonStatus, LabArenaModule.SeasonEndReward seasonEndReward) =>
			{
				var labArenaContents = CreateLabArenaUIContents(seasonStatus, seasonEndReward);

				var initializeMessage = new LaboratoryUI.Initialize()
				{
					ContentsDataDic = new Dictionary<DuelType, LaboratoryContentsData>
					{
						{ DuelType.LabArena, labArenaContents },
						{ DuelType.Infinity, infinityModeContents },
						{ DuelType.SlotPVP, slotPVPModeContents },
					}
				};

				initializeMessage.Dispatch();

				OnComplete();
			});
		}

		LaboratoryContentsData CreateLabArenaUIContents(LabArenaModule.CurrentSeasonStatus seasonStatus, LabArenaModule.SeasonEndReward seasonEndReward)
		{
			var labArenaContents = new LaboratoryContentsData
			{
				DuelType = DuelType.LabArena,
				StartTime = seasonStatus.StartTime,
				EndTime = seasonStatus.EndTime,
				IsReward = seasonEndReward != null && seasonEndReward.Rank > 0,
				IsReceiveReward = seasonEndReward != null && seasonEndReward.Available,
			};

			// Start and reward callbacks are attached after the object is created so that the
			// reward lambda captures this season's reward object.
			labArenaContents.OnClickStart = () =>
			{
				StartLabArena();
			};

			labArenaContents.OnClickReceiveReward = () =>
			{
				ReceiveLabArenaReward(seasonEndReward);
			};

			return labArenaContents;
		}

		void StartLabArena()
		{
			var switchMessage = new MVStateModule.SwitchToContentsDeckEditor()
			{
				DeckType = ZenviRen.DeckEditor.DeckType.Laboratory_Arena
			};
			switchMessage.Dispatch();
		}

		void ReceiveLabArenaReward(LabArenaModule.SeasonEndReward seasonEndReward)
		{
			labArenaModule.ReceiveReward(() =>
			{
				// Rebuilds the list without the scene-switch flag, so no transition message is
				// sent again. The refreshed reward state then updates the reward button.
				InitContents();

				//보상 획득 화면
				var serverData = GameSystem.FindModule<ServerDataModule>();
				var deckModule = GameSystem.FindModule<DeckModule>();
				ModalModule.OpenLabArenaRewardsPopup labArenaRewardPopup = new ModalModule.OpenLabArenaRewardsPopup()
				{
					PopupData = new ZenviRen.UI.Modal.RankingArenaRewardsPopup.PopupData()
					{
						DuelType = EvtaRel.Duel.DuelType.LabArena,
						Season = seasonEndReward.SeasonNumber,
						UserName = serverData.UserName,
						Leader = deckModule.GetDeckInfo(DeckType.Laboratory_Arena).LeaderCard,
						TierData = PVPMainRuleLaboratoryDataRepository.Find(seasonEndReward.Tier),
						Rank = seasonEndReward.Rank,
						Score = seasonEndReward.Score
					}
				};
				labArenaRewardPopup.Dispatch();
			});


		}

		void StartInfinity()
		{
			var switchMessage = new MVStateModule.SwitchToState(MVStateModule.State.Infinity);
			switchMessage.Dispatch();
		}

		void StartSlotPVP()
		{
			var switchMessage = new MVStateModule.SwitchToContentsDeckEditor()
			{
				DeckType = ZenviRen.DeckEditor.DeckType.Laboratory_Roulette
			};
			switchMessage.Dispatch();
		}
	}
}
