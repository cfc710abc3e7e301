/*
 * Shows the result screen after a duel and wires its buttons to dispatch navigation messages
 * instead of acting directly. The InitializeResultUI handler picks one of three branches:
 * challenge data, infinity data, or everything else, which covers PVP and story modes. Each branch
 * fills the background, title, buttons and leader card view. InitializeResult stores the outcome
 * and a "PVP" or "PVE" string, which the CompletedTransition handler later reads to play the
 * matching victory particles after a 0.4 second wait. InitializeButton locks every button until an
 * ExitPlayReward message arrives and sets Interactable back to true.
 */
using Melvezo;
using IxmeZa;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.DuelScene;
using static ZenviRen.Presentation.SceneTransition;
using ZenviRen.Cutscene;
using ZenviRen.UI.DuelResult;

using EvtaRel.Duel;

using SELRINOR.Network;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Msg = ZenviRen.UI.DeulResult.DuelResultMessage;

namespace ZenviRen.UI.DeulResult
{
	public partial class DuelResultUI : MVUIPartBehaviour
	{
		#region UI 오브젝트

		[SceneObject("./TitleText")] Text titleText;  // PVP, PVE, 친구전 결과 화면 타이틀

		[SceneObject("./BackgroundImage")] Image background;

		/// <summary>
		/// Switched by InitializeResult to one of the keys "PVP_Win", "PVP_Lose", "PVE_Win" or
		/// "PVE_Lose".
		/// </summary>
		[SceneObject("./Result")] StatusSelector resultSelector;

		[SceneObject("./Result/CARD_Detail")] CardView cardView;

		/// <summary>
		/// Its grayscale flag marks a loss on the leader card; InitializeResult sets it and may
		/// override it for Infinity.
		/// </summary>
		[SceneObject("./Result/CARD_Detail/Character")] UIEffect uiEffect;

		[SceneObject("./Rewards_Challenge")] ChallengeRewardsUI challengeRewardsUI;

		[SceneObject("./Rewards_Infinity")] InfinityRewardUI infinityRewardUI;

		[SceneObject("./PVPInfoUI")]
		PVPInfoUI pvpInfoUI;

		[SceneObject("./UsedDeckListUI")]
		UsedDeckListUI usedDeckListUI;

		[SceneObject("./SubQuestUI")]
		SubQuestUI subQuestUI;

		// Buttons
		[SceneObject("./Window/Buttons")] HorizontalLayoutGroup buttonGroup;  // 버튼 리플로우

		/// <summary>
		/// Gets its click listener in Initialize only when the message carries PVP data; otherwise
		/// it is hidden.
		/// </summary>
		[SceneObject("HistoryButton")] Button historyButton;  // PVP 대전 결과 보기

		[SceneObject("./GoToMenuButton")] Button goToMenuButton;  // 메뉴로 돌아가기

		[SceneObject("./NextMissionButton")] Button nextStageButton;  // 다음 스토리 이동

		[SceneObject("./SearchOpponentButton")] Button nextDuelButton;  // PVP 같은 경우 다음전투 이동

		[SceneObject("./RestartMissionButton")] Button restartButton;  // 패배 시 다시 시도

		// Effect
		[SceneObject("./Fx_UIVictory_Front")] ParticleSystem fx_UIVictory_Front;

		[SceneObject("./PVE_Win/Fx_UIVictory_Mid")] ParticleSystem fx_UIVictory_Mid_pve;

		[SceneObject("./PVE_Win/Fx_UIVictory_Back")] ParticleSystem fx_UIVictory_Back_pve;

		[SceneObject("./PVP_Win/Fx_UIVictory_Mid")] ParticleSystem fx_UIVictory_Mid_pvp;

		[SceneObject("./PVP_Win/Fx_UIVictory_Back")] ParticleSystem fx_UIVictory_Back_pvp;

		/// <summary>
		/// Both stay at their defaults (false, null) until InitializeResult writes them, and
		/// story-mode losses never write them; the CompletedTransition handler reads them to choose
		/// a victory effect.
		/// </summary>
		bool isWin;
		string duelType;

		/// <summary>
		/// The getter reports only the menu button's state, while the setter pushes the value to
		/// all five buttons and to the PVP info and used-deck child UIs.
		/// </summary>
		public bool Interactable
		{
			get => goToMenuButton.interactable;
			set
			{
				goToMenuButton.interactable = value;
				nextStageButton.interactable = value;
				nextDuelButton.interactable = value;
				restartButton.interactable = value;
				historyButton.interactable = value;

				pvpInfoUI.Interactable = value;
				usedDeckListUI.Interactable = value;
			}
		}

		#endregion

		#region 내부 클래스 정의

		/// <summary>
		/// 챌린지 결과 화면을 초기화하기 위한 데이터.
		/// </summary>
		public class ChallengeResultData
		{
			/// <summary>
			/// Initialize only checks this object for null and hands it whole to
			/// challengeRewardsUI.Init; nothing here reads its fields.
			/// </summary>
			public int Rank;
			public float RankRatio;

			public string Tier;
			public string TierIcon;

			public int TierIndex;
			public int PreTierIndex;

			public float Exp;
			public float ExpMax;

			public int Score;
			public int ScoreVariation;

			public int Win;
			public int TodaysWin;

			public int Lose;
			public int Concede;
			public float WinningRate;
		}

		/// <summary>
		/// 무한모드 결과 화면을 초기화하기 위한 데이터.
		/// </summary>
		public class InfinityResultData
		{
			public int Rank;
			public bool RankNewRecord;

			/// <summary>
			/// The wave shown in the title comes from StageDataBase.Number, not from this field;
			/// only WaveNewRecord is forwarded.
			/// </summary>
			public int Wave;
			public bool WaveNewRecord;

			public int Turn;
			public bool TurnNewRecord;

			public List<ProductData> TotalRewardList;
		}

		#endregion

		#region UI 로직

		/// <summary>
		/// Pairs with InitializeButton, which ends by setting Interactable to false, so the buttons
		/// stay locked until reward playback exits.
		/// </summary>
		[Handler]
		void OnHandle(ZenviRen.UI.PlayRewardModule.ExitPlayReward msg)
		{
			Interactable = true;
		}

		/// <summary>
		/// Listeners that need no message data are added once here; the next-stage and next-duel
		/// buttons both dispatch GoToNextGame, and the particles are hidden so they cannot show
		/// before a transition completes.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			goToMenuButton.onClick.AddListener(() =>
			{
				new Msg.GoToMenu().Dispatch();
				ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
			});
			nextStageButton.onClick.AddListener(() =>
			{
				new Msg.GoToNextGame().Dispatch();
				ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
			});
			nextDuelButton.onClick.AddListener(() =>
			{
				new Msg.GoToNextGame().Dispatch();
				ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
			});
			restartButton.onClick.AddListener(() =>
			{
				new Msg.RetryStage().Dispatch();
				ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
			});

			ResetUIVictoryEffect();
		}

		/// <summary>
		/// 결과 화면을 초기화 합니다.
		/// </summary>
		[Handler]
		private void Initialize(Msg.InitializeResultUI msg)
		{
			// 무한모도는 PVP도전 기록이 없으므로 비활성화합니다.
			if (msg.PVPData == null || FeatureMatrix.Get("History") == FeatureOption.Hide)
			{
				// Hidden when there is no PVP data or the "History" feature is set to Hide;
				// otherwise the listener captures msg and re-dispatches its PVPData message on
				// click.
				historyButton.SetActive(false);
			}
			else
			{
				historyButton.onClick.AddListener(() =>
				{
					msg.PVPData.Dispatch();
					ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
				});
			}

			// The branches are tested in order, so challenge data wins over infinity data; only
			// the last branch handles PVP info, the used-deck list, sub quests and the speech
			// bubble.
			if (msg.ChallengeResultData != null)
			{
				// 챌린지 모드 요청에 의해 추가
				challengeRewardsUI.Init(msg.ChallengeResultData);

				InitializeBackground(msg.StageDataBase);
				InitializeTitle(msg.IsWin, msg.DuelType, msg.StageDataBase);
				InitializeButton(msg.IsWin, msg.DuelType, msg.StageDataBase, isDisableGoToMenuButton: false);
				// In challenge mode the leader card comes from the current deck module rather than
				// from the message.
				InitializeResult(msg.IsWin, msg.DuelType, GameSystem.FindModule<DeckModule>().CurrentDeckInfo.LeaderCard, msg.StageDataBase);

				// 챌린지는 서브퀘스트가 없으며, 덱 사용 기록 UI도 필요 없음
				subQuestUI.SetActive(false);
				usedDeckListUI.SetActive(false);
			}
			else if (msg.InfinityResultData != null)
			{
				infinityRewardUI.Initialize(
					stageId: msg.StageDataBase.ID,
					rank: msg.InfinityResultData.Rank,
					turn: msg.InfinityResultData.Turn,
					rankRecord: msg.InfinityResultData.RankNewRecord,
					waveRecord: msg.InfinityResultData.WaveNewRecord,
					turnRecord: msg.InfinityResultData.TurnNewRecord,
					totalRewardList: msg.InfinityResultData.TotalRewardList);

				InitializeBackground(msg.StageDataBase);
				InitializeTitle(msg.IsWin, msg.DuelType, msg.StageDataBase);
				InitializeButton(msg.IsWin, msg.DuelType, msg.StageDataBase, isDisableGoToMenuButton: false);
				InitializeResult(msg.IsWin, msg.DuelType, msg.CharacterPortraitName, msg.StageDataBase);

				// 무한모드는 서브퀘스트가 없으며, 덱 사용 기록 UI도 필요 없음
				subQuestUI.SetActive(false);
				usedDeckListUI.SetActive(false);
			}
			else
			{
				const bool isDisableGoToMenuButton = false;

				InitializeBackground(msg.StageDataBase);
				InitializeTitle(msg.IsWin, msg.DuelType, msg.StageDataBase);
				InitializeButton(msg.IsWin, msg.DuelType, msg.StageDataBase, isDisableGoToMenuButton);

				// Player names from PVPData are matched against playerA's user name, and any other
				// name falls back to playerB. Example: a win where Winner equals playerA.userName
				// gives myUserInfo = playerA, and the Loser name, not matching, gives
				// opponentUserInfo = playerB.
				if (msg.PVPData != null && msg.DuelScenePrarm is PVPDuelSceneParameter pvpParam)
				{
					var myPlayer = msg.IsWin
						? msg.PVPData.Winner
						: msg.PVPData.Loser;
					var opponentPlayer = msg.IsWin
						? msg.PVPData.Loser
						: msg.PVPData.Winner;

					var roomInfo = pvpParam.RoomInfo;
					var opponentUserInfo = opponentPlayer == roomInfo.playerA.userName
						? roomInfo.playerA
						: roomInfo.playerB;
					var myUserInfo = myPlayer == roomInfo.playerA.userName
						? roomInfo.playerA
						: roomInfo.playerB;

					pvpInfoUI.Initialize(msg.PVPData.ElapsedTime, myPlayer, opponentPlayer, opponentUserInfo.deckInfo);
					InitializeResult(msg.IsWin, msg.DuelType, myUserInfo.deckInfo.LeaderCard, msg.StageDataBase);
				}
				else
				{
					InitializeResult(msg.IsWin, msg.DuelType, msg.CharacterPortraitName, msg.StageDataBase);
				}

				// 덱 정보 표시
				var isMissionType = msg.DuelType == DuelType.SpecialMission ||
					msg.DuelType == DuelType.Trial ||
				    msg.DuelType == DuelType.OriginalStory;

				// The deck list is filled only for losses in SpecialMission, Trial or
				// OriginalStory; other cases leave it in whatever state it already had.
				if (isMissionType && !msg.IsWin)
				{
					var myName = GameSystem.FindModule<ServerDataModule>().UserName;
					var usedDeckInfo = GameSystem.FindModule<DeckModule>().CurrentDeckInfo;

					usedDeckListUI.Initialize(myName, usedDeckInfo);
				}

				if (msg.DuelType == DuelType.SpecialMission)
				{
					subQuestUI.Initialize(msg.StageDataBase.ID, msg.IsWin);
				}

				// The as-cast yields null for non-campaign parameters, so InitializeSpeechBubble
				// then gates only on stage data.
				InitializeSpeechBubble(msg.IsWin, msg.DuelScenePrarm as CampaignDuelSceneParameter, msg.StageDataBase);
			}
		}

		[Handler]
		void Handler(CompletedTransition msg)
		{
			Debug.Log("### SceneTransition.CompletedTransition msg)");
			// Plays an effect only when InitializeResult recorded a win together with "PVP" or
			// "PVE"; losses and unset fields play nothing.
			if (isWin)
			{
				if (duelType == "PVP")
				{
					ShowPvpUIVictoryEffect();
				}
				else if (duelType == "PVE")
				{
					ShowPveUIVictoryEffect();
				}
			}
		}

		/// <summary>
		/// With stage data but no background entry matching its BattlefieldImage name, the sprite
		/// is left unchanged; a null stage uses entry 0, so that list must not be empty.
		/// </summary>
		private void InitializeBackground(StageDataBase stageDataBase)
		{
			if (stageDataBase != null)
			{
				// StageDataBase 에 BattlefieldImage가 정의되어 있으면 battlefieldBackground StageDataBase에 정의된 배경이미지로 설정
				var bData = battlefieldBackground.Data.Find(tData => tData.name == stageDataBase.BattlefieldImage);
				if (bData != null)
				{
					background.sprite = BundleResources.Load<Sprite>(bData.backgroundPath);
				}
			}
			else  // StageDataBase의 정보가 없는 경우 BattlefieldBackground에 있는 빈 배경 들어간다.
			{
				background.sprite = BundleResources.Load<Sprite>(battlefieldBackground.Data[0].backgroundPath);
			}
		}

		/// <summary>
		/// All PVP-like and server modes share one title key; story modes build chapter or stage
		/// numbers into the title, and unlisted modes fall back to the PVP title.
		/// </summary>
		private void InitializeTitle(bool isWin, DuelType duelType, StageDataBase stageDataBase)
		{
			switch (duelType)
			{
				case DuelType.RandomPVP:
				case DuelType.FriendPVP:
				case DuelType.RankingPVP:
				case DuelType.PVE:
				case DuelType.ServerPVE:
				case DuelType.Challenge:
				case DuelType.RankingPVE:
				case DuelType.LabArena:
				{
					titleText.SetTextTranslator("Text/DuelResult/DuelResultPage/TitleText/PVP");
				}
				break;

				case DuelType.SpecialMission:
				{
					var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageDataBase.ID);
					// Only Hard adds a translated difficulty label; other difficulties pass an
					// empty string.
					var difficultyText = stageDifficulty != StageDifficulty.Hard
						? string.Empty
						: LocalizationDataRepository.TranslateText($"Text/Difficulty/{stageDifficulty}");

					// Joins chapter and stage order with a hyphen, e.g. chapter 3 and order 5 give
					// "3-5".
					var title = string.Concat(SpecialMissionDataManager.GetChapterNumberByID(stageDataBase.ID), '-', SpecialMissionDataManager.GetStageOrderByID(stageDataBase.ID));
					titleText.SetTextTranslator("Text/DuelResult/DuelResultWinPage/TitleText/SpecialMission", title, difficultyText);
				}
				break;

				case DuelType.CampaignStage:
				{
					StringBuilder title = new StringBuilder();
					title.Append(CampaignStageDataManager.GetChapterNumByStageID(stageDataBase.ID));
					title.Append("-");
					title.Append(stageDataBase.Number);
					titleText.SetTextTranslator("Text/DuelResult/DuelResultWinPage/TitleText/CampaignStage", title.ToString());
				}
				break;

				case DuelType.OriginalStory:
				{
					// A direct cast: OriginalStory stage data must be an EventModeStageData, or an
					// InvalidCastException is thrown.
					var eventModeStageData = (EventModeStageData)stageDataBase;
					titleText.SetTextTranslator(eventModeStageData.TitleKey);
				}
				break;

				case DuelType.Trial:
				{
					titleText.SetTextTranslator("Text/DuelResult/DuelResultWinPage/TitleText/Operation", stageDataBase.Number);
				}
				break;

				case DuelType.Infinity:
				{
					const string FORMAT = "Text/_workbench_devuser2/HordeModeResultPopup/NotchSupport/HordeModeResultPopup/Frame/StageText/BC7BAD40";
					var wave = stageDataBase.Number;

					// 들어온 정보는 플레이 도중인 Wave 이지만, UI에 표시할때는 완료한 Wave로 표시해야함.
					// 따라서 Defeat으로 조건하여 Wave - 1를 수행함.
					if (wave > 1 && !isWin)
					{
						--wave;
					}

					titleText.SetTextTranslator(FORMAT, wave);
				}
				break;

				default:
				{
					titleText.SetTextTranslator("Text/DuelResult/DuelResultPage/TitleText/PVP");
				}
				break;
			}
		}

		/// <summary>
		/// Loads the leader card by name into the card view, then sets the result skin and the
		/// fields that the transition handler reads. Grayscale starts as !isWin, but the Infinity
		/// case overrides it.
		/// </summary>
		private void InitializeResult(bool isWin, DuelType duelType, string myLeader, StageDataBase stageData)
		{
			cardView.Set(CardDataRepository.GetCardData(myLeader));
			InitializeCardView(cardView.gameObject);

			uiEffect.UseGrayscale = !isWin;

			switch (duelType)
			{
				case DuelType.RandomPVP:
				case DuelType.FriendPVP:
				case DuelType.RankingPVP:
				case DuelType.PVE:
				case DuelType.ServerPVE:
				case DuelType.Challenge:
				case DuelType.RankingPVE:
				case DuelType.LabArena:
				{
					var key = isWin ? "PVP_Win" : "PVP_Lose";
					resultSelector.Set(key);
					this.isWin = isWin;
					this.duelType = "PVP";
				}
				break;

				case DuelType.SpecialMission:
				case DuelType.CampaignStage:
				case DuelType.OriginalStory:
				// A loss here sets only the skin, so isWin and duelType keep their earlier values.
				case DuelType.Trial:
				{
					if (isWin)
					{
						var key = "PVE_Win";
						resultSelector.Set(key);
						this.isWin = isWin;
						this.duelType = "PVE";
					}
					else
					{
						var key = "PVE_Lose";
						resultSelector.Set(key);
					}
				}
				break;

				case DuelType.Infinity:
				{
					// 처음 시작하는 InfinityStageID이면 패배 스킨을 보여준다.
					var listFirstStageID = InfinityModeDataRepository.GetFirstStageIDs();
					// Only a loss on one of the first Infinity stages shows the lose skin. Any
					// other Infinity result, including a loss on a later stage, shows the win skin
					// in color but stores the real isWin, so a loss still plays no victory effect.
					if (listFirstStageID.Contains(stageData.ID) && !isWin)
					{
						var key = "PVE_Lose";
						resultSelector.Set(key);
						uiEffect.UseGrayscale = true;
					}
					else
					{
						var key = "PVE_Win";
						resultSelector.Set(key);
						uiEffect.UseGrayscale = false;
						this.isWin = isWin;
						this.duelType = "PVE";
					}
				}
				break;
			}
		}

		/// <summary>
		/// Sets which navigation buttons are visible per mode and then locks all of them. Every
		/// caller in Initialize passes false for the flag, so the menu button is always shown.
		/// </summary>
		private void InitializeButton(bool isWin, DuelType duelType, StageDataBase stageDataBase, bool isDisableGoToMenuButton)
		{
			goToMenuButton.SetActive(isDisableGoToMenuButton == false);
			switch (duelType)
			{
				case DuelType.FriendPVP:
				{
					nextStageButton.SetActive(false);
					nextDuelButton.SetActive(false);
					restartButton.SetActive(false);
				}
				break;

				case DuelType.RandomPVP:
				case DuelType.RankingPVP:
				case DuelType.PVE:
				case DuelType.ServerPVE:
				case DuelType.RankingPVE:
				case DuelType.LabArena:
				{
					nextStageButton.SetActive(false);
					nextDuelButton.SetActive(true);
					restartButton.SetActive(false);
					break;
				}

				case DuelType.SpecialMission:
				case DuelType.CampaignStage:
				case DuelType.OriginalStory:
				case DuelType.Trial:
				{
					// Story modes offer the next stage only on a win that is not the last stage,
					// and a retry only on a loss.
					var isLastStage = IsLastStageID(duelType, stageDataBase.ID);

					nextStageButton.SetActive(isWin && !isLastStage);
					nextDuelButton.SetActive(false);
					restartButton.SetActive(!isWin);

					// Clearing the last Trial stage dispatches a message that turns off the
					// Challenge indicator.
					if (isLastStage && duelType == DuelType.Trial)
					{
						// 무구조대 데이터가 전부 클리어 됨에 따라 알림(Red Dot)을 제거한다.
						new ReddotMessage.UpdateIndicatorMessage
						{
							Type = IndicatorData.Challenge, 
							IsIndicate = false
						}.Dispatch();
					}
				}
				break;

				case DuelType.Infinity:
				{
					nextDuelButton.SetActive(false);
					nextStageButton.SetActive(false);
					restartButton.SetActive(false);
				}
				break;

				case DuelType.Challenge:
				{
					nextStageButton.SetActive(false);
					restartButton.SetActive(false);
					// Challenge shows the next-duel button only when the Playable query returns
					// true.
					nextDuelButton.SetActive(new ZenviRen.ChallengeModule.Playable().Query());
				}
				break;

				default:
				{
					nextStageButton.SetActive(false);
					nextDuelButton.SetActive(false);
					restartButton.SetActive(false);
				}
				break;
			}

			// Disabling and re-enabling the layout group marks it for rebuild, so spacing reflows
			// around the buttons just shown or hidden.
			buttonGroup.enabled = false;
			buttonGroup.enabled = true;
			Interactable = false;
		}

		/// <summary>
		/// Activates only transforms named CARD_Detail, Groups, CharacterGroup or Character and
		/// deactivates every other descendant. GetComponentsInChildren also returns the target
		/// itself, which keeps the root active because it is named CARD_Detail.
		/// </summary>
		private void InitializeCardView(GameObject target)
		{
			var allChildren = target.GetComponentsInChildren<Transform>();
			foreach (var element in allChildren)
			{
				switch (element.name)
				{
					case "CARD_Detail":
					case "Groups":
					case "CharacterGroup":
					case "Character":
					{
						element.SetActive(true);
					} break;

					default:
					{
						element.SetActive(false);
					} break;
				}
			}
		}

		/// <summary>
		/// Any mode without a case, such as PVP, returns false.
		/// </summary>
		private bool IsLastStageID(DuelType duelType, int stageID)
		{
			switch (duelType)
			{
				case DuelType.SpecialMission:
				{
					var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageID);
					// Assumes the next stage ID is stageID + 1; if that stage's chapter is still
					// locked, the current stage counts as last even before the difficulty's final
					// ID.
					var nextStageID = stageID + 1;
					var nextChapterNumber = SpecialMissionDataManager.GetChapterNumberByID(nextStageID);
					var isUnlock = IsUnlockSpecialMission(nextChapterNumber, stageDifficulty);

					if (!isUnlock)
					{
						return true;
					}
					
					return stageID == SpecialMissionDataManager.GetLastStageID(stageDifficulty);
				}

				case DuelType.CampaignStage:
				{
					return stageID == CampaignStageDataManager.GetLastStageID();
				}

				case DuelType.Trial:
				{
					return stageID == DB.OperationDataManager.GetLastStageID();
				}

				case DuelType.OriginalStory:
				{
					var currenStageData = EventModeDataRepository.GetStageData(stageID);
					// OriginalStory stages count as last within their own stage group, not across
					// all groups.
					return currenStageData.ID == EventModeDataRepository.GetLastStageId(currenStageData.StageGroupId);
				}

				case DuelType.Infinity:
				{
					return InfinityModeDataRepository.IsLastStage(stageID);
				}
			}

			return false;
		}

		/// <summary>
		/// 특수 미션 챕터 잠금 확인
		/// </summary>
		private bool IsUnlockSpecialMission(int chapterNumber, StageDifficulty difficulty)
		{
			// 완료한 미션중 가장 마지막 것
			var query = new StoryHistoryModule.GetMaxFinishedQuery(DuelType.SpecialMission, difficulty);
			if (query.Query())
			{
				var chapterNum = SpecialMissionDataManager.GetChapterNumberByID(query.LastID);
				if (chapterNumber <= chapterNum)
				{
					return true;
				}
			}

			var progressKey = string.Empty;
			if (difficulty == StageDifficulty.Normal)
			{
				// Chapter 1 or lower uses the bare key, e.g. chapter 1 Normal gives
				// "SpecialMission" and chapter 3 Hard gives "SpecialMissionHard3".
				progressKey = $"SpecialMission{((chapterNumber <= 1) ? string.Empty : chapterNumber.ToString())}";
			}
			else
			{
				progressKey = $"SpecialMissionHard{((chapterNumber <= 1) ? string.Empty : chapterNumber.ToString())}";
			}

			var progressQuery = new UnlockMessage.IsWillAvailableProgressQuery(progressKey);
			var isAvailable = false;
			if (progressQuery.Query())
			{
				isAvailable = progressQuery.IsAvailable;
			}
			else
			{
				isAvailable = true;
			}

			return isAvailable;
		}

		private void InitializeSpeechBubble(bool isWin, CampaignDuelSceneParameter duelSceneParameter, StageDataBase stageData)
		{
			// No bubble appears for campaign stages already cleared before, or when stage data is
			// missing.
			if ((duelSceneParameter != null && !duelSceneParameter.NeverClearedBefore) || stageData == null)
			{
				return;
			}

			string speech = null;
			// The localized text is tried first, with the raw speech field as fallback when the
			// translation is empty; without a key, speech stays null and nothing pops.
			if (isWin && !stageData.WinSpeechKey.IsNullOrEmpty())
			{
				speech = LocalizationDataRepository.TranslateText(stageData.WinSpeechKey);
				if (speech.IsNullOrEmpty())
				{
					speech = stageData.WinSpeech;
				}
			}
			else if (!isWin && !stageData.LoseSpeechKey.IsNullOrEmpty())
			{
				speech = LocalizationDataRepository.TranslateText(stageData.LoseSpeechKey);
				if (speech.IsNullOrEmpty())
				{
					speech = stageData.LoseSpeech;
				}
			}

			if (speech != null)
			{
				// The bubble is anchored on the card view, using the nearest parent Canvas and the
				// card's name.
				var canvas = this.gameObject.GetComponentInParent<Canvas>();
				SpeechBubble.PopInstant(canvas, cardView.ViewType, cardView.GetCardInfo().CardName, speech, cardView.transform, -1f);
			}
		}
		#endregion

		#region UI Victory Effect(테스트 해보기 : ResetUIVictoryEffect(), ShowUIVictoryEffect() )
		/// <summary>
		/// The Odin attributes expose these as inspector buttons that are enabled only in play
		/// mode, so the effects can be tried by hand.
		/// </summary>
		[Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Large), DisableInEditorMode]
		private void ResetUIVictoryEffect()
		{
			fx_UIVictory_Front.SetActive(false);
			fx_UIVictory_Mid_pve.SetActive(false);
			fx_UIVictory_Back_pve.SetActive(false);
			fx_UIVictory_Mid_pvp.SetActive(false);
			fx_UIVictory_Back_pvp.SetActive(false);
		}

		[Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Large), DisableInEditorMode]
		private void ShowPveUIVictoryEffect()
		{
			// The delayed coroutine is handed to Chore.Execute, so the particles start after the
			// wait rather than on this call.
			Chore.Execute(DelayedPlayPveUIVictoryEffect);
		}

		[Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Large), DisableInEditorMode]
		private void ShowPvpUIVictoryEffect()
		{
			Chore.Execute(DelayedPlayPvpUIVictoryEffect);
		}

		private IEnumerator DelayedPlayPveUIVictoryEffect()
		{
			yield return WaitFor.Seconds(0.4f);  // Transition 화면이 대략 0.4초 소요 됨

			// The front effect is shared by both modes, and each mode adds its own mid and back
			// effects; they are activated before Play because Awake deactivated them.
			fx_UIVictory_Front.SetActive(true);
			fx_UIVictory_Mid_pve.SetActive(true);
			fx_UIVictory_Back_pve.SetActive(true);

			fx_UIVictory_Front.Play();
			fx_UIVictory_Mid_pve.Play();
			fx_UIVictory_Back_pve.Play();
		}

		private IEnumerator DelayedPlayPvpUIVictoryEffect()
		{
			yield return WaitFor.Seconds(0.4f);  // Transition 화면이 대략 0.4초 소요 됨

			// Same sequence as the PVE version, using the PVP mid and back particle systems.
			fx_UIVictory_Front.SetActive(true);
			fx_UIVictory_Mid_pvp.SetActive(true);
			fx_UIVictory_Back_pvp.SetActive(true);

			fx_UIVictory_Front.Play();
			fx_UIVictory_Mid_pvp.Play();
			fx_UIVictory_Back_pvp.Play();
		}
		#endregion
	}
}
