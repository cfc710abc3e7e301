/*
 * Sets up the rank standby screen and answers its buttons. On registration it shows the win reward
 * for the player's last-season tier and the current default deck. Then, depending on whether the
 * ranking arena module reports the last tier, it pushes the matching history entry and profile
 * frame and fills either the rank tier panel or the arena ranking lists from server callbacks.
 * Starting a duel copies the current deck into the scripted slot, records it in the recent-deck
 * store and starts matchmaking once, until Initiate's callback clears the guard flag. The
 * recent-deck store keeps deck JSON in PlayerPrefs.
 */
namespace ZenviRen.UI.PVP
{
	using System;
	using System.Linq;
	using System.Text;

	using Melvezo;
	using SELRINOR.Network;
	using static ZenviRen.Data.DB;
	using IxmeZa;
	using ZenviRen.UI.Rank;
	using EvtaRel;
	using ZenviRen.UI.RankingArena;
	using ZenviRen.Protocol;
	using ZenviRen.DeckEditor;
	using SilvervineServerEngine;

	internal class RankStandbySceneModule : Module
	{
		[Melvezo.Injection]
		private RankingManagerModule pvpManagerModule;
		[Melvezo.Injection]
		private RankingArenaModule rankingArenaModule;
		[Melvezo.Injection]
		private DeckModule deckModule;

		/// <summary>
		/// Set when matchmaking starts and cleared by the callback given to Initiate, so repeated
		/// start presses in between do nothing.
		/// </summary>
		private bool isStartRanking;

		public override void OnRegistered()
		{
			// 상단 리워드 부분
			var record = this.pvpManagerModule.GetLastSeasonData();
			// With no season record the tier with id 0 is used, so the reward row and tier panel
			// still have data to show.
			var tierData = (record == null ? PVPTierDataRepository.Find(0) : PVPTierDataRepository.Find(record.tier));

			VictoryRewardGroup.Initialize ivrgsr = new VictoryRewardGroup.Initialize();
			ivrgsr.RewardData = RewardDataRepository.GetRewardData(tierData.WinRewardName);
			ivrgsr.Dispatch();

			// 배경
			deckModule.InitCurrentDeck(DeckType.Default);
			RankStandByUI.InitializeDeck iums = new RankStandByUI.InitializeDeck();
			iums.UseSelectButton = true;
			iums.DeckInfo = deckModule.CurrentDeckInfo;
			iums.Dispatch();

			// 경쟁전 여부에 따라 분리하기
			if(this.rankingArenaModule.IsLastTier() == false)
			{
				// UI Menu History Push
				new UIHistoryModule.PushHistory()
				{
					Name = "Rank",
					NameKey = "Text/UIHistory/UIHistoryData/Name/Rank",
					OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch()
				}
				.Dispatch();

				new UserProfile.ChangePanelState() { State = UserProfile.PanelState.DefaultFrame }.Dispatch();

				// The season info result is not read here; the panel is filled from the tier data
				// and record captured above, so with no record it shows 0 trophies out of that
				// tier's Trophy value.
				this.rankingArenaModule.ReadSeasonInfo
				(
					(result) =>
					{
						RankPVPUI.Initialize irprgaus = new RankPVPUI.Initialize();
						irprgaus.TierName = tierData.Name;
						irprgaus.TierIndex = tierData.Index;
						irprgaus.TierNameKey = tierData.DisplayNameKey;
						irprgaus.BackgroundImage = tierData.Image;
						irprgaus.CurrentTrophyCount = record == null ? 0 : record.tierScore;
						irprgaus.MaxTrophyCount = tierData.Trophy;
						irprgaus.Dispatch();
					}
				);
			}
			else
			{
				// UI Menu History Push
				new UIHistoryModule.PushHistory()
				{
					Name = "RankingArena",
					NameKey = "Text/UIHistory/UIHistoryData/Name/RankingArena",
					OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch()
				}
				.Dispatch();

				new UserProfile.ChangePanelState() { State = UserProfile.PanelState.NoShadow }.Dispatch();

				this.rankingArenaModule.InitRankingArenaInfo
				(
					(season, rank, score) =>
					{
						RankingArenaUI.Initialize irauis = new RankingArenaUI.Initialize();
						irauis.MyScore = score;
						// The end time shown is the last season's end when the server set one,
						// otherwise the schedule's end.
						irauis.EndTime = season.lastSeason.endTime != null ? season.lastSeason.endTime.Value : season.schedule.endTime;
						irauis.MyRankList = rank.nearbyRankers.Select(x => ArenaScrollData.CreateRankingArenaScrollData(x, rank.userCaches[x.userId])).ToList();
						irauis.Top100RankList = rank.topRankers.Select(x => ArenaScrollData.CreateRankingArenaScrollData(x, rank.userCaches[x.userId])).ToList();
						irauis.Dispatch();
					}
				);
			}
		}

		/// <summary>
		/// The ranking arena's info (its season's end and top rankers), from the rank panel's
		/// button.
		/// </summary>
		[Handler]
		private void Handler(RankPVPUI.ShowRankingArenaInfoUI msg)
		{
			this.rankingArenaModule.InitRankingArenaInfo
			(
				(season, rank, score) =>
				{
					new RankingArenaInfoUI.Show()
					{
						EndTime = season.lastSeason.endTime != null ? season.lastSeason.endTime.Value : season.schedule.endTime,
						Top100RankList = rank.topRankers.Select(x => ArenaScrollData.CreateRankingArenaScrollData(x, rank.userCaches[x.userId])).ToList(),
					}.Dispatch();
				}
			);
		}

		[Handler]
		private void Handler(RankStandByUI.GoDeckEditor msg)
		{
			new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
		}

		[Handler]
		private void Handler(RankStandByUI.StartDuel msg) //신청하기 버튼이 선택됨
		{
			StartRankDuel();
		}

		private void StartRankDuel()
		{
			// In the last tier, pressing start does nothing while IsRunningSeason(true) is false.
			if (this.rankingArenaModule.IsLastTier() && this.rankingArenaModule.IsRunningSeason(true) == false)
			{
				// 시즌 종료 혹은 공개예정 상태에서는 진입하지 않음.
				return;
			}
			if (this.isStartRanking == false)
			{
				// The deck about to be played becomes the scripted deck and is saved as the most
				// recent ranking PVP deck.
				deckModule.ScriptedDeckInfo = deckModule.CurrentDeckInfo;
				RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, EvtaRel.Duel.DuelType.RankingPVP);

				pvpManagerModule.Initiate(() => { isStartRanking = false; });
				isStartRanking = true;
			}
		}
	}
}

namespace ZenviRen
{
	using EvtaRel;
	using EvtaRel.Duel;

	using Melvezo;

	using Newtonsoft.Json;

	using UnityEngine;

	/// <summary>
	/// Keeps the last played deck as JSON text in PlayerPrefs, under a fixed key and under a second
	/// key built from the duel type, and reads it back from either key.
	/// </summary>
	public static class RecentDeckHandler
	{

		// 최근 대전에서 플레이한 덱 정보 저장 및 로드.
		private const string RECENT_DECK_KEY = "RecentDeck";

		// 마지막 듀얼에 필요한 데이터를 등록시킨다.
		public static void SaveCurrentDuel(DeckInfo deckInfo, DuelType duelType)
		{
			string jsonString = JsonConvert.SerializeObject(deckInfo);
			SaveText(RECENT_DECK_KEY, jsonString);

			//대전 타입
			SaveText(duelType.GetType().ToString(), jsonString);
		}

		/// <summary>
		/// 해당 모드에 대한 덱 데이터가 있는지 체크한다.
		/// </summary>
		public static bool CheckLoadDataValid(DuelType duelType)
		{
			string jsonString = string.Empty;
			jsonString = LoadText(duelType.GetType().ToString());
			// Stored text counts as valid only when it is neither empty nor the literal null that
			// serializing a null deck produces.
			return jsonString.IsNullOrEmpty() || jsonString == "null" ? false : true;
		}

		/// <summary>
		/// 최근 덱 데이터 가져오는 걸 체크한다.
		/// </summary>
		public static bool CheckLoadDataValid()
		{
			string jsonString = LoadText(RECENT_DECK_KEY);
			return jsonString.IsNullOrEmpty() || jsonString == "null" ? false : true;
		}

		public static DeckInfo LoadDeck(DuelType duelType)
		{
			string jsonString = string.Empty;
			jsonString = LoadText(duelType.GetType().ToString());
			// Deserializes whatever text is stored; the matching CheckLoadDataValid overload tells
			// beforehand whether there is any.
			return JsonConvert.DeserializeObject<DeckInfo>(jsonString);
		}

		/// <summary>
		/// 최근 덱을 가져온다.
		/// </summary>
		public static DeckInfo LoadRecentDeck()
		{
			string jsonString = LoadText(RECENT_DECK_KEY);
			return JsonConvert.DeserializeObject<DeckInfo>(jsonString);
		}

		private static string LoadText(string key)
		{
			// A missing key yields the empty string.
			return PlayerPrefs.GetString(key, string.Empty);
		}

		private static void SaveText(string key, string text)
		{
			PlayerPrefs.SetString(key, text);
		}
	}
}
