/*
 * Defines the power interface and three powers. One adds a duel resource, one sets weighted card
 * rarity odds on the roguelike module, and one opens the deck revision popup.
 */
using Random = UnityEngine.Random;
using Melvezo;
using UnityEngine;
using EvtaRel.Duel.Action;
using EvtaRel;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 로그라이크 모드 전용 모듈
	/// </summary>
	public interface IPower
	{
		void Process(RoguelikeModule roguelikeModule);
	}

	/// <summary>
	/// 자원 추가 획득
	/// </summary>
	public class AdditionalResource : IPower
	{

		public void Process(RoguelikeModule roguelikeModule)
		{
			// Does nothing outside a duel. Otherwise the count rises by one up to the maximum: 3
			// of 10 becomes 4, and 10 of 10 stays 10.
			var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
			if (duelModule == null)
				return;

			int curResourceCount = duelModule.Duel.UserPlayer.ResourceCount;
			int maxResourceCount = duelModule.Duel.UserPlayer.MaxResourceCount;
			curResourceCount = Mathf.Min(curResourceCount + 1, maxResourceCount);

			duelModule.AddDuelAction(new DuelActionSetResourceDebug(duelModule.Duel.MyPlayerNo, curResourceCount));
		}
	}

	/// <summary>
	/// 카드 등급 상향
	/// </summary>
	public class HigherCardRarity : IPower
	{
		public void Process(RoguelikeModule roguelikeModule)
		{
			// 등급별 확률 정의, 단위: percent
			var diceDatas = new[]
			{
				25, // common
				35, // uncommon
				25, // rare
				15, // epic
			};

			// The four weights sum to 100, matching the percent unit above.
			var rarityDice = new NonUniformDice<CardRarity>();
			rarityDice.Add(diceDatas[0], CardRarity.Common);
			rarityDice.Add(diceDatas[1], CardRarity.Uncommon);
			rarityDice.Add(diceDatas[2], CardRarity.Rare);
			rarityDice.Add(diceDatas[3], CardRarity.Epic);

			roguelikeModule.SetCardRarityDice(rarityDice);
		}
	}

	/// <summary>
	/// 덱 재구성
	/// </summary>
	public class ReviseDeck : IPower
	{
		public void Process(RoguelikeModule roguelikeModule)
		{
			var openMsg = new ReviseDeckPopup.OpenMessage
			{
				IsDuelReward = false
			};
			openMsg.Dispatch();
		}
	}
}
