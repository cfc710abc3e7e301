/*
 * Drives the battle-mode selection screen. On registration it caches the banners' status
 * selectors, turns on "new" marks from the indicator module, and starts a coroutine chore. That
 * chore hides locked features, waits for the arena season and reward callbacks, then pushes the
 * unlock states to the selectors and to BattleContentsSelect. Each button message gets a handler:
 * it plays a click sound, checks an unlock or playable query, clears that content's indicator, and
 * then either switches state or opens a deck-select popup. The arena rank, season number and
 * record are written by the reward callback and read later by the arena reward handler.
 */
namespace ZenviRen.UI.Battle
{
	using System.Linq;
	using ZenviRen.Sound;
	using ZenviRen.UI.Modal;
	using Melvezo;
	using UnityEngine;

	public partial class BattleModule : Module
	{
		[Injection]
		private ZenviRen.ReddotIndicator.ReddotIndicatorModule indicatorModule;
		[Injection] 
		private SELRINOR.Network.ServerDataModule serverDataModule = default;
		[Injection] 
		private DeckModule deckModule = default;
		[Injection]
		private ChallengeModule arenaModule = default;

		/// <summary>
		/// Filled by InitButton. The two unlock selectors are taken from the banner objects
		/// themselves, and the rest from child objects named StartButton.
		/// </summary>
		StatusSelector challengeUnlockSelector = null;
		StatusSelector randomPVPUnlockSelector = null;
		StatusSelector aiStartButton = null;
		StatusSelector specialMissionButton = null;
		StatusSelector challengeStartButton = null;
		StatusSelector randomPVPStartButton = null;
		StatusSelector advancedArenaStartButton = null;
		StatusSelector rankPVPStartButton = null;

		/// <summary>
		/// Set from the reward-info callback in InitUnlock. A null rank is shown as 0 in the reward
		/// popup.
		/// </summary>
		int? arenaRank = null;
		/// <summary>
		/// Taken from the last colon-separated segment of the season key, so a key ending in ":12"
		/// gives 12. It stays 0 until that callback runs or when the season key is null.
		/// </summary>
		int arenaSeasonNumber = 0;
		/// <summary>
		/// Null until the reward-info callback runs. The ReceiveArenaReward handler reads its
		/// fields without a null check.
		/// </summary>
		ZenviRen.Protocol.ChallengeSeasonRecordRow arenaSeasonRecord = null;

		/// <summary>
		/// 배틀로딩 UI 갱신용 메세지
		/// </summary>
		public class RefreshUnlock : MessageBase { }

		/// <summary>
		/// Dispatched at the end of the reward-info callback to release InitUnlock from its wait on
		/// this message.
		/// </summary>
		public class InitializeWait : MessageBase { }

		/// <summary>
		/// Holds the InitUnlock coroutine so the RefreshUnlock handler can cancel it and run it
		/// again from the start.
		/// </summary>
		private Chore unlockChore = null;

		/// <summary>
		/// InitButton must come before InitIndicator, because InitIndicator calls Set on the
		/// selectors that InitButton caches; a selector still null there would throw.
		/// </summary>
		public override void OnRegistered()
		{
			InitButton();
			InitIndicator();
			unlockChore = Chore.Create(InitUnlock);
			unlockChore.Execute();
			new Melvezo.ToyModule.CreateTapjoyPlacement() { placementID = "EnterBattle1" }.Dispatch();
		}

		void InitButton()
		{
			challengeUnlockSelector = challengeBanner.GetComponent<StatusSelector>();
			randomPVPUnlockSelector = randomPVPBanner.GetComponent<StatusSelector>();

			aiStartButton = aiBanner.FindChildByName<StatusSelector>("StartButton");
			specialMissionButton = specialMission.FindChild<StatusSelector>("StartButton");
			challengeStartButton = challengeBanner.FindChildByName<StatusSelector>("StartButton");
			randomPVPStartButton = randomPVPBanner.FindChildByName<StatusSelector>("StartButton");
			advancedArenaStartButton = advancedArenaBanner.FindChildByName<StatusSelector>("StartButton");
			rankPVPStartButton = rankPVPBanner.FindChildByName<StatusSelector>("StartButton");
		}

		/// <summary>
		/// Runs in two phases. First it synchronously hides features and requests season info. Then
		/// it suspends until InitializeWait arrives, and only after that reads the Matching and
		/// Operation unlock queries to set the banner states.
		/// </summary>
		private System.Collections.IEnumerator InitUnlock()
		{
			// The variable is reassigned to a fresh message for each feature key. Every message
			// pairs the key with the parent object of its banner.
			UnlockMessage.FeatureHideCall hideMessage = new UnlockMessage.FeatureHideCall();
			hideMessage.FeatureKey = "AIPractice";
			hideMessage.FeatureObject = aiBanner.transform.parent.gameObject;
			hideMessage.Dispatch();

			hideMessage = new UnlockMessage.FeatureHideCall();
			hideMessage.FeatureKey = "Matching";
			hideMessage.FeatureObject = randomPVPBanner.transform.parent.gameObject;
			hideMessage.Dispatch();

			hideMessage = new UnlockMessage.FeatureHideCall();
			hideMessage.FeatureKey = "Operation";
			hideMessage.FeatureObject = challengeBanner.transform.parent.gameObject;
			hideMessage.Dispatch();

			hideMessage = new UnlockMessage.FeatureHideCall();
			hideMessage.FeatureKey = "ArenaPreparation";
			hideMessage.FeatureObject = advancedArenaBanner.transform.parent.gameObject;
			hideMessage.Dispatch();

			// The rank banner is handled through FeatureMatrix directly instead of a
			// FeatureHideCall message.
			Melvezo.FeatureMatrix.SetFeatureButtonState("RankStandby", rankPVPBanner.transform.parent.gameObject);

			// The callbacks are nested: reward info is requested only after season info returns.
			// Every field the reward popup needs is stored before the arena button message and
			// InitializeWait go out.
			arenaModule.ReadSeasonInfo(
				(season_, schedule_) =>
				{
					arenaModule?.ReadRewardInfo
					(
						(isAvailable, rank, record) =>
						{
							arenaRank = rank;
							arenaSeasonRecord = record;
							// With a null season or season key, arenaSeasonNumber keeps its
							// previous value. A key with no colon is parsed whole, so "5" gives 5.
							if(season_ != null && season_.seasonKey != null)
							{
                                arenaSeasonNumber = int.Parse(season_.seasonKey.Split(':').Last());
                            }

							var arenaMessage = new ArenaButton.InitializeArenaButton();
							arenaMessage.Season = season_;
							arenaMessage.Schedule = schedule_;
							arenaMessage.IsSeasonReward = isAvailable;
							arenaMessage.Dispatch();

							// Dispatched last so the coroutine resumes only after the arena fields
							// are stored. If either callback never fires, InitUnlock stays
							// suspended at the wait below.
							new InitializeWait().Dispatch();
						}
					);
				}
			); // 시즌정보를 초기화 한다.

			yield return Melvezo.WaitFor.Message<InitializeWait>();
			bool isAvailableRandomPVP = false;
			var unlockRandomPVP = new UnlockMessage.IsAvailableProgressQuery("Matching", false);
			// When Query returns false, the flag stays false and the selector is left unchanged.
			// BattleContentsSelect then receives false for this content.
			if (unlockRandomPVP.Query())
			{
				isAvailableRandomPVP = unlockRandomPVP.IsAvailable;
				if (randomPVPUnlockSelector != null)
				{
					// The selector takes "Unlock" when the feature is available and "LowLevel"
					// otherwise.
					randomPVPUnlockSelector.Set(unlockRandomPVP.IsAvailable ? "Unlock" : "LowLevel");
				}
			}

			bool isChallenger = false;
			var challenger = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.Operation, false);
			if (challenger.Query())
			{
				isChallenger = challenger.IsAvailable;
				if (challengeUnlockSelector != null)
				{
					challengeUnlockSelector.Set(challenger.IsAvailable ? "Unlock" : "LowLevel");
				}
			}

			// The two flags come from the queries above, each falling back to false.
			new BattleContentsSelect.Initialize() { ChallengeUnlock = isChallenger, RandomPVPUnlock = isAvailableRandomPVP }.Dispatch();
		}

		/// <summary>
		/// Only turns marks on; nothing here turns a mark off. The marks are cleared by the button
		/// handlers dispatching UpdateIndicatorMessage with IsIndicate false.
		/// </summary>
		private void InitIndicator()
		{
			//스페셜미션
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.SpecialMission))
			{
				specialMissionButton.GetComponent<StatusSelector>().Set(ZenviRen.ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON);
			}

			//일반전투(ai)
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.AIPractice))
			{
				aiStartButton.Set(ZenviRen.ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON);
			}

			//대전모드(challenge)
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.Challenge))
			{
				challengeStartButton.Set(ZenviRen.ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON);
			}

			//대전모드(RandomPVP)
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.RandomPVP))
			{
				randomPVPStartButton.Set(ZenviRen.ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON);
			}

			//대전모드(advancedArena)
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.AdvancedArena))
			{
				advancedArenaStartButton.Set(ZenviRen.ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON);
			}

			//대전모드(RankPVP)
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.RankPVP))
			{
				rankPVPStartButton.Set(ZenviRen.ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON);
			}
		}

		/// <summary>
		/// 메세지 처리
		/// </summary>
		/// <param name="msg"></param>
		[Handler]
		private void OnHandler(RefreshUnlock msg)
		{
			// Cancel comes first so that two copies of InitUnlock never run at once. The restart
			// repeats every hide call and the season and reward requests.
			unlockChore.Cancel();
			unlockChore.Execute();
		}

		#region 배틀 버튼을 누르면 한 전투, 챌린지 전투 씬으로 이동한다.

		/// <summary>
		/// 한 전투모드 버튼 선택
		/// </summary>
		/// <param name="msg"></param>
		[Handler]
		private void OnHandler(BattleMessage.GoSpecialMission msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			// The branch is chosen by the clear state of the first mission entry. First throws if
			// the table is empty.
			var specialMissionData = ZenviRen.Data.DB.SpecialMissionDataManager.MissionDataTable.First().Value;
			var clearState = specialMissionData.ClearData.State;
			// On ToClear the player goes through the chapter-1 intro scene, whose NextAction then
			// opens the special mission. Any other state goes straight to the special mission.
			if (clearState == StageState.ToClear)
			{
				//잠금 체크
				UnlockMessage.IsAvailableProgressQuery unlockQuery = new UnlockMessage.IsAvailableProgressQuery("SpecialMission", true);
				// Only a query that answers and reports "not available" stops the flow. A query
				// that returns false lets the player through.
				if (unlockQuery.Query() && !unlockQuery.IsAvailable)
				{
					return;
				}

				//indicator종료
				if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.SpecialMission))
				{
					var message = new ReddotMessage.UpdateIndicatorMessage();
					message.Type = ZenviRen.Data.IndicatorData.SpecialMission;
					message.IsIndicate = false;
					message.Dispatch();
				}

				//스페셜 미션 인트로로 연결
				new MVStateModule.SwitchToSpecialMissionIntro()
				{
					SceneName = "SpecialMissionIntroChapter1",
					NextAction = () => { new MVStateModule.SwitchToSpecialMission() { StageId = null }.Dispatch(); },
					StageID = 0
				}.Dispatch();
				// Returning here skips the EnterSpecialMission placement below, so that placement
				// fires only from the else branch.
				return;
			}
			else
			{
				//indicator종료
				if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.SpecialMission))
				{
					var message = new ReddotMessage.UpdateIndicatorMessage();
					message.Type = ZenviRen.Data.IndicatorData.SpecialMission;
					message.IsIndicate = false;
					message.Dispatch();
				}

				//미션 완료
				new MVStateModule.SwitchToSpecialMission() { StageId = null }.Dispatch();
			}

			new ToyModule.CreateTapjoyPlacement() { placementID = "EnterSpecialMission" }.Dispatch();
		}

		/// <summary>
		/// AI연습전
		/// </summary>
		/// <param name="msg"></param>
		[Handler]
		private void OnAIPracticeButton(BattleMessage.GoAIPractice msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			StartAIPractice();
		}

		/// <summary>
		/// Public, so the AI practice flow can be started without a GoAIPractice message.
		/// </summary>
		public void StartAIPractice()
		{
			UnlockMessage.IsAvailableProgressQuery unlockQuery = new UnlockMessage.IsAvailableProgressQuery("AIPractice", true);
			if (unlockQuery.Query() && !unlockQuery.IsAvailable)
			{
				return;
			}

			// Dispatched as soon as the popup opens, independent of whether OnClickSelect ever
			// runs.
			new ToyModule.CreateTapjoyPlacement() { placementID = "EnterAISimulation" }.Dispatch();

			new ModalModule.OpenDeckSelectPopup()
			{
				// The AI practice indicator is cleared only once a deck is selected. The Challenge
				// and RankPVP handlers clear theirs on the button press.
				OnClickSelect = () =>
				{
					//indicator삭제
					if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.AIPractice))
					{
						var message = new ReddotMessage.UpdateIndicatorMessage();
						message.Type = ZenviRen.Data.IndicatorData.AIPractice;
						message.IsIndicate = false;
						message.Dispatch();
					}

					// The copy must come before SaveCurrentDuel, which stores ScriptedDeckInfo
					// rather than CurrentDeckInfo.
					deckModule.ScriptedDeckInfo = deckModule.CurrentDeckInfo; //생성한 덱 정보로 듀얼생성기에 넘기도록 한다.
					RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, EvtaRel.Duel.DuelType.PVE);
					// AI practice opens a duel directly with a fixed id, while random PVP below
					// switches to matching instead.
					DuelScene.DuelFactory.CreateDuel(JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID);
				}
			}.Dispatch(); //덱 선택창 로드


		}

		/// <summary>
		/// 챌린지 대전 모드
		/// </summary>
		/// <param name="msg"></param>
		[Handler]
		private void OnChallengeButton(BattleMessage.GoChallenge msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			//indicator삭제
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.Challenge))
			{
				var message = new ReddotMessage.UpdateIndicatorMessage();
				message.Type = ZenviRen.Data.IndicatorData.Challenge;
				message.IsIndicate = false;
				message.Dispatch();
			}
			// No unlock query is made here, unlike the AI practice and random PVP handlers.
			new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch();

			new ToyModule.CreateTapjoyPlacement() { placementID = "EnterChallenge" }.Dispatch();
		}

		/// <summary>
		/// 챌린지 대전 랜덤PVP버튼 클릭시
		/// </summary>
		/// <param name="msg"></param>
		[Handler]
		private void OnRandomPVPButton(BattleMessage.GoRandomPVP msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			UnlockMessage.IsAvailableProgressQuery unlockQuery = new UnlockMessage.IsAvailableProgressQuery("Matching", true);
			// Same rule as the other unlock checks: only a definite "not available" result blocks
			// the popup.
			if (unlockQuery.Query() && !unlockQuery.IsAvailable)
			{
				return;
			}

			new ModalModule.OpenDeckSelectPopup()
			{
				OnClickSelect = () =>
				{
					//indicator삭제
					if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.RandomPVP))
					{
						var message = new ReddotMessage.UpdateIndicatorMessage();
						message.Type = ZenviRen.Data.IndicatorData.RandomPVP;
						message.IsIndicate = false;
						message.Dispatch();
					}

					deckModule.ScriptedDeckInfo = deckModule.CurrentDeckInfo; //생성한 덱 정보로 듀얼생성기에 넘기도록 한다.
					RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, EvtaRel.Duel.DuelType.RandomPVP);
					new MVStateModule.SwitchToMatching(EvtaRel.Duel.DuelType.RandomPVP).Dispatch();
				}
			}.Dispatch(); //덱 선택창 로드

			// Reached whenever the unlock check passes, even if no deck is selected afterward.
			new ToyModule.CreateTapjoyPlacement() { placementID = "EnterQuickBattle" }.Dispatch();
		}

		[Handler]
		private void OnArenaButton(BattleMessage.GoArena msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			// All of this handler's effects, including the indicator clear and the state switch,
			// happen only when Playable.Query returns true.
			var query = new ChallengeModule.Playable();
			query.ShowMessage = true;
			if (query.Query())
			{
				//indicator삭제
				if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.AdvancedArena))
				{
					var message = new ReddotMessage.UpdateIndicatorMessage();
					message.Type = ZenviRen.Data.IndicatorData.AdvancedArena;
					message.IsIndicate = false;
					message.Dispatch();
				}

				//인디케이터를 제거하고 UI를 준비한다.
				new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation).Dispatch();
				new ToyModule.CreateTapjoyPlacement() { placementID = "EnterArena" }.Dispatch();
			}
		}

		[Handler]
		private void OnRankPVPButton(BattleMessage.GoRankPVP msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			//indicator삭제
			if (indicatorModule.GetContentStatus(ZenviRen.Data.IndicatorData.RankPVP))
			{
				var message = new ReddotMessage.UpdateIndicatorMessage();
				message.Type = ZenviRen.Data.IndicatorData.RankPVP;
				message.IsIndicate = false;
				message.Dispatch();
			}
			// Switches to RankStandby without an unlock or playable query.
			new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
		}

		[Handler]
		private void OnHandler(BattleMessage.ReceiveArenaReward msg)
		{
			// The popup is built inside the ReceiveReward callback, from arenaSeasonRecord,
			// arenaRank and arenaSeasonNumber. Those are stored by InitUnlock's reward callback,
			// which must have run first.
			arenaModule.ReceiveReward(() =>
			{
				// The tier's data provides the popup's icon and its reset score.
				var data = ZenviRen.Data.DB.AdvancedArenaDataRepository.GetTierData(arenaSeasonRecord.tier);

				new ModalModule.OpenChallengeRewardsPopup()
				{
					PopupData = new ChallengeRewardsPopup.PopupData()
					{
						UserName = serverDataModule.UserName,
						Leader = deckModule.CurrentDeckInfo.LeaderCard,
						Tier = data.Icon,
						Season = arenaSeasonNumber,
						Rank = arenaRank == null ? 0 : arenaRank.Value,
						Score = arenaSeasonRecord.tierScore,
						Win = arenaSeasonRecord.win,
						Lose = arenaSeasonRecord.lose,
						Concede = arenaSeasonRecord.concede,
						ResetScore = data.ResetScore
					}
				}.Dispatch();

			});
		}
		#endregion
	}
}
