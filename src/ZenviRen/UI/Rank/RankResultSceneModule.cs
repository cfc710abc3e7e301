/*
 * Shows the outcome of a finished ranking duel and handles the result screen's buttons. The
 * constructor only stores the win flags, player slot, room info, elapsed time, rewards and a
 * result view; they are read once OnRegistered has found the needed modules. The pre-match tier
 * and score come from this player's record in the room info, and the new tier comes from the
 * ranking manager's last season data. With these it fills either the ranking arena result or the
 * normal rank result, and each of these sets isRankingArena. Tier changes open promotion or
 * demotion popups after any pending level-up popup, and the play reward presentation then starts.
 */
namespace ZenviRen.UI.Rank
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using EvtaRel;
	using ZenviRen.DuelScene;
	using ZenviRen.Protocol;
	using static ZenviRen.Data.DB;
	using static ZenviRen.UI.PVP.ResultView;
	using ZenviRen.UI.Modal;
	using EvtaRel.Duel;
	using ZenviRen.UI.DuelResult;

	using Melvezo;

	using IxmeZa;

	using Newtonsoft.Json;

	using UnityEngine;

	using SELRINOR.Network;

	using SilvervineServerEngine;

	public class RankResultSceneModule : Module
	{
		private RankingManagerModule pvpManager;
		private RankingArenaModule rankingArenaModule;
		private PlayRewardModule playReward;

		/// <summary>
		/// isWin is this duel's result; lastWin is read only for the win-streak display.
		/// </summary>
		private bool isWin;
		private bool lastWin;
		/// <summary>
		/// Guards the next-duel button the same way as the standby screen: set when matchmaking
		/// starts and cleared by Initiate's callback.
		/// </summary>
		private bool isStartRanking;
		private PlayerNo myPlayerNo;
		private PVPDuelSceneParameter dsParam;
		private TimeSpan elapsedTime;
		private List<IEnumerable<MailRewardData>> rewards;
		private ShowResultView pvpData;

		// 이동한 티어 정보
		private ZenviRen.Data.PVPTierData toTier;
		/// <summary>
		/// Selects which history entry ExitPlayReward pushes; ToRankinArena or ToNormalArena sets
		/// it before the reward presentation is started.
		/// </summary>
		private bool isRankingArena = false;

		public RankResultSceneModule(bool isWin, bool lastWin, PlayerNo myPlayerNo, PVPDuelSceneParameter dsParam, TimeSpan elapsedTime, 
			List<IEnumerable<MailRewardData>> rewards, ShowResultView pvpData)
		{
			this.isWin = isWin;
			this.lastWin = lastWin;
			this.myPlayerNo = myPlayerNo;
			this.dsParam = dsParam;
			this.elapsedTime = elapsedTime;
			this.rewards = rewards;
			this.pvpData = pvpData;
		}

		public override void OnRegistered()
		{
			// These modules are looked up here rather than injected, so they must be found before
			// InitializeRankResultUI reads them.
			pvpManager = GameSystem.FindModule<RankingManagerModule>();
			rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
			playReward = GameSystem.FindModule<PlayRewardModule>();

			InitializeRankResultUI();
		}

		[Handler]
		private void Handler(RankResultUI.GoToMenu msg)
		{
			// In the last tier, leaving for the standby menu is refused while
			// IsRunningSeason(true) is false.
			if (rankingArenaModule.IsLastTier() && rankingArenaModule.IsRunningSeason(true) == false)
			{
				// 시즌 종료 혹은 공개예정 상태에서는 메뉴로 이동하지 않음.
				return;
			}

			new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
		}

		[Handler]
		private void Handler(RankResultUI.PlayNextDuel msg)
		{
			if (rankingArenaModule.IsLastTier() && rankingArenaModule.IsRunningSeason(true) == false)
			{
				// 시즌 종료 혹은 공개예정 상태에서는 진입하지 않음.
				return;
			}
			if (isStartRanking == false)
			{
				pvpManager.Initiate(() => { isStartRanking = false; });
				isStartRanking = true;
			}
		}

		[Handler]
		private void Handler(PlayRewardModule.ExitPlayReward msg)
		{
			if (this.isRankingArena)
			{
				// 경쟁전
				new UIHistoryModule.PushHistory()
				{
					Name = "RankingArena",
					NameKey = "Text/UIHistory/UIHistoryData/Name/RankingArena",
					OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch()
				}
				.Dispatch();
			}
			else 
			{
				// 혼돈의 탑
				new UIHistoryModule.PushHistory()
				{
					Name = "Rank",
					NameKey = "Text/UIHistory/UIHistoryData/Name/Rank",
					OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch()
				}
				.Dispatch();
			}
			


		}

		[Handler]
		private void Handler(RankResultUI.ShowHistory msg)
		{
			// The stored result view is dispatched again on each press of the history button;
			// without one, the press does nothing.
			if (pvpData != null)
			{
				pvpData.Dispatch();
			}
		}

		private void InitializeRankResultUI()
		{
			// Player1 owns playerA, so its opponent is playerB; Player2 is the reverse.
			var opponent = (myPlayerNo == PlayerNo.Player1 ? dsParam.RoomInfo.playerB : dsParam.RoomInfo.playerA);
			var opponentDeckInfo = opponent.deckInfo;

			var my = (myPlayerNo == PlayerNo.Player2 ? dsParam.RoomInfo.playerB : dsParam.RoomInfo.playerA);
			var myLeaderCard = my.deckInfo.LeaderCard;

			var myName = my.userName;
			var opponentName = opponent.userName;

			var record = this.pvpManager.GetLastSeasonData();

			// 이동 티어를 가져온다. (MVStateModule에서 파라미터로 받은 PvP의 경우와 기존 PvP의 경우 모두 이동한 티어까지 계산된 상태여야 한다.)
			this.toTier = PVPTierDataRepository.Find(record.tier);

			int fromScore = 0;
			int fromTierIndex = 0;
			ZenviRen.Data.PVPTierData fromNormalTier = null;

			// Without a pre-match record the player counts as tier index 0 with score 0 and no
			// normal tier.
			if(my.record != null)
			{
				// 플레이 전 티어 확인
				fromNormalTier = PVPTierDataRepository.Find(my.record.tier);
				// A tier id not found in the PVP tier table is looked up in the competitive arena
				// table, so fromTierIndex can come from either table.
				if (fromNormalTier == null)
				{
					// 미달 해당
					var fromLabTier = CompetitiveArenaDataRepository.Find(my.record.tier);
					fromTierIndex = fromLabTier.Index;
				}
				else
				{
					fromTierIndex = fromNormalTier.Index;
				}

				// 플레이 전 스코어 확인
				fromScore = my.record.tierScore;
			}

			// 경쟁전인지. 
			if (rankingArenaModule.IsLastTier())
			{
				// 경쟁전
				this.ToRankinArena(fromNormalTier, fromScore, fromTierIndex);
			}
			else
			{
				this.ToNormalArena(fromNormalTier, fromTierIndex, myName, opponentName, opponentDeckInfo, record.tierScore);
			}

			// IsLabArena is set to false here; IsRankingArena reflects the branch just taken.
			RankResultUI.Initialize iums = new RankResultUI.Initialize();
			iums.IsLabArena = false;
			iums.IsRankingArena = this.isRankingArena;
			iums.IsWin = this.isWin;
			iums.MyLeader = myLeaderCard;
			iums.ToTier = toTier;
			iums.Dispatch();

			// 플레이 보상
			this.playReward.Initialize(this.rewards);
			this.playReward.PlayPresentation();

			VoiceHelper.PlayVoice(myLeaderCard, this.isWin ? VoiceHelper.VoiceType.MatchWin : VoiceHelper.VoiceType.MatchLoss);
		}

		// 티어 변경
		private void TierChange(bool isTierUp, string displayToTier, CongratulationsPopup.CongraturationType type)
		{
			SELRINOR.Network.ServerDataModule sd = SELRINOR.Network.ServerDataModule.GetInstance();
			LastPlayTimeRow row = sd.User.LastPlayTime.TryRead();

			// 티어승급메일 받아오기
			Timestamp timestamp = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);

			// The promotion mail is looked up by the server's last arena play time; when that is
			// missing, the current UTC time is used and an error is traced.
			if (row != null && row.arena != null)
			{
				timestamp = row.arena.Value;
			}
			else
			{
				Melvezo.Trace.Error("TierChange - row.arena 가 null 입니다");
			}
			var mailModule = MailModule.GetInstance();
			var key = "RANKING_PVP_PROMOTE_REWARD";
			// The congratulations popup shows the rewards popped under this key only when at least
			// one was found; otherwise its reward button gets a null action.
			var promoteRewards = mailModule.PopPromoteRewards(key, timestamp);

			System.Action diolog = delegate
			{
				ModalModule.OpenDialogueMessage dialogueMessage = new ModalModule.OpenDialogueMessage();

				dialogueMessage.Description = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/PromotePopup/2"), displayToTier);
				dialogueMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
				dialogueMessage.Dispatch();
			};

			if (isTierUp == true)
			{

				System.Action confirmAction = null;
				if (promoteRewards.Any() == true)
				{
					confirmAction = delegate
					{
						// 보상팝업 랭크
						ModalModule.OpenMailRewardCall mailReward = new ModalModule.OpenMailRewardCall();
						mailReward.RewardKey = key;
						mailReward.RewardDataList = promoteRewards;
						mailReward.Dispatch();
					};
				}

				System.Action upTierAction = delegate
				{
					ModalModule.OpenCongraturationsPopup congratulation = new ModalModule.OpenCongraturationsPopup();
					congratulation.Type = type;
					congratulation.Tier = displayToTier;
					congratulation.OnClickReward = confirmAction;
					congratulation.Dispatch();
				};

				// The rating request opens only when the new tier's Index is 1 and the
				// rating_complete preference is still empty.
				if(this.toTier.Index == 1) // 1티어면 레이팅 요청팝업 체크
				{
					var playerPrefs = GameSystem.FindModule<PlayerPrefsModule>();
					if(playerPrefs != null && playerPrefs.PlayerPrefsReady())
					{
						var ratingResult = playerPrefs.GetString("rating_complete", string.Empty);
						if(ratingResult.IsNullOrEmpty() == true)
						{
							new ModalModule.OpenRatingMessage().Dispatch();
						}
					}
				}

				if (new IsLevelUp().Query())
				{ // 겹쳐지지 않도록 레벨업 팝업 이후로 띄우도록 변경.
					LevelUpPopupMessage levelUp = new LevelUpPopupMessage();
					levelUp.OnClickClose = upTierAction;
					levelUp.Dispatch();
				}
				else
				{
					upTierAction();
				}
			}
			else if (isTierUp == false)
			{
				if (new IsLevelUp().Query())
				{ // 겹쳐지지 않도록 레벨업 팝업 이후로 띄우도록 변경.
					LevelUpPopupMessage levelUp = new LevelUpPopupMessage();
					levelUp.OnClickClose = diolog;
					levelUp.Dispatch();
				}
				else
				{
					diolog();
				}
			}
		}

		private void ToRankinArena(ZenviRen.Data.PVPTierData fromNormalTier, int fromScore, int fromTierIndex)
		{
			this.isRankingArena = true;


			this.rankingArenaModule.InitRankingArenaResult
			(
				(record, rank) =>
				{
					var fromLabTier = CompetitiveArenaDataRepository.Find(record.tier);
					// A missing myInfo gives rank 0.
					var rankNumber = rank.myInfo == null ? 0 : rank.myInfo.rank;

					// 미달 상태
					if (fromNormalTier != null)
					{
						// When the player arrived from a normal PVP tier, the score change counts
						// from 0: a record score of 120 shows +120.
						fromScore = 0;
					}

					RankingArenaResultUI.Initialize irarus = new RankingArenaResultUI.Initialize();
					irarus.Rank = rankNumber;
					irarus.TierIcon = fromLabTier.Icon;
					irarus.Exp = record.tierScore;
					irarus.ExpMax = fromLabTier.RangeMax;
					irarus.Score = record.tierScore;
					irarus.ScoreVariation = record.tierScore - fromScore;
					irarus.Dispatch();

					if (fromTierIndex != fromLabTier.Index)
					{
						// A higher tier index counts as a promotion: going from index 2 to 3
						// passes true, and from 3 to 2 passes false.
						TierChange((fromTierIndex < fromLabTier.Index), fromLabTier.DisplayName, CongratulationsPopup.CongraturationType.Medal);
					}
				},
				(record) =>
				{
					// NOTE : 시즌 혹은 기간 미도래는 있을 수 없음. 방어 코드로 짬.
					ZenviRen.Data.CompetitiveArenaData fromLabTier = null;
					int newScore = 0;
					// The returned record is used only when the player was already in an arena
					// tier; otherwise the first arena tier is shown with a score of 100.
					if (record != null && fromNormalTier == null)
					{
						fromLabTier = CompetitiveArenaDataRepository.Find(record.tier);
						newScore = record.tierScore;
					}
					else
					{
						fromLabTier = CompetitiveArenaDataRepository.GetAllValues().First(); // 제일 낮은 티어
						newScore = 100;
						// With fromScore at 0, this fallback shows a change of +100.
						fromScore = 0;
					}

					RankingArenaResultUI.Initialize irarus = new RankingArenaResultUI.Initialize();
					irarus.Rank = 0; // 순위 0으로 주면 순위 hud 안띄운다.
					irarus.TierIcon = fromLabTier.Icon;
					irarus.Exp = newScore;
					irarus.ExpMax = fromLabTier.RangeMax;
					irarus.Score = newScore;
					irarus.ScoreVariation = newScore - fromScore;
					irarus.Dispatch();

					if (fromTierIndex != fromLabTier.Index)
					{
						TierChange((fromTierIndex < fromLabTier.Index), fromLabTier.DisplayName, CongratulationsPopup.CongraturationType.Medal);
					}
				}
			);

		}

		private void ToNormalArena(ZenviRen.Data.PVPTierData fromNormalTier, int fromTierIndex, 
								   string myName, string opponentName, DeckInfo opponentDeckInfo, int tierScore)
		{
			this.isRankingArena = false;

			bool isStreakBonus = fromNormalTier != null && fromNormalTier.StreakBonus > 0;

			// DuelResult InitializeData
			RankPVPResultUI.Initialize irprus = new RankPVPResultUI.Initialize();
			// A win streak is shown only when this duel and the previous one were both won and the
			// pre-match normal tier has a positive StreakBonus; a win after a loss shows no
			// streak.
			irprus.IsWinStreak = (this.isWin && this.lastWin) == false ? false : isStreakBonus;
			irprus.MyName = myName;
			irprus.OpponentName = opponentName;
			irprus.OpponentDeckInfo = opponentDeckInfo;
			irprus.PlayTime = elapsedTime;
			irprus.ToScore = tierScore;
			irprus.ToTier = toTier;
			irprus.Dispatch();

			// 티어 승급 연출
			if (fromTierIndex != toTier.Index)
			{
				// The tier label is the index plus one as text, so Index 4 is shown as 5; the
				// popup uses the text style.
				this.TierChange((fromTierIndex < toTier.Index), (toTier.Index + 1).ToString(), CongratulationsPopup.CongraturationType.Text);
			}

		}
	}
}
