/*
 * Presents a card being recruited into a slot. Card effects are preloaded first. For the local
 * player, the center-card popup appears only when an ObserverDuelModule is found, and the card is
 * then discarded from the hand. For the opponent, the card is discarded and shown in the center.
 * Once the popup time has passed, the battle log and the recruit message run, and attack and HP
 * are set only after the recruit presentation's duration.
 */
using EvtaRel;
using EvtaRel.Duel;

using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class RecruitCharacterShot : PresentationShotBase
	{
		public RecruitCharacterShot(Duel duel, PlayerNo playerNo, SlotEnum slotEnum, CardDesc card, int getResourceCount, RecruitOption option)
		{
			EffectPreload.TryLoadCardEffects(card.Name);

			// 팝업 쏨
			if (duel.MyPlayerNo == playerNo)
			{
				// When no ObserverDuelModule is found, this popup and its time are skipped
				// entirely, so the discard happens at the start.
				if (Melvezo.GameSystem.FindModule<ObserverDuelModule>() != null)
				{
					messages.Add(duration, new ShowCenterCardFromHandMessage()
					{
						Player = playerNo,
						CardToShow = card,
						Option = option,
					});

					// The popup time is the sum of three configured values; for example, 0.4 + 1.0
					// + 0.3 pushes later messages back by 1.7 seconds.
					duration += PresentationDataRepository.Data.PlayerHand.CenterPositionDuration;

					duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
					duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
				}

				messages.Add(duration, new DiscardMyCardMessage()
					{
						CardIdToDiscard = card.CardId
					});

				// 팝업 핸드에서 제거
				var hand = duel.GetPlayer(playerNo).GetHand();
				var rest = new System.Collections.Generic.List<int>(hand.CardIdList);
				rest.Remove(card.CardId);
			}
			else
			{ 
				// The AI penalty is passed to the popup only for Challenge duels; every other duel
				// type uses 0.
				var penalty = 0;
				if (duel.DuelType == DuelType.Challenge)
					penalty = duel.AIPanelty;

				// 적 핸드에서 제거
				messages.Add(duration, new DiscardOpponentCardMessage() { CardsToDiscard = new System.Collections.Generic.List<CardDesc>() { card } });
				messages.Add(duration, new ShowCenterCardFromHandMessage() { Player = playerNo, CardToShow = card, AIPenaltyAddStatRatioAIPenalty =  penalty, Option = option });

				duration += PresentationDataRepository.Data.PlayerHand.CenterPositionDuration;

				duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
				duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
			}

			//----------------------------
			// BattleLogMessage 출력
			var logText = BattleLogFactory.Recruit(card.Name, getResourceCount);
			messages.Add(duration, new ShowBattleLog(logText));

			//----------------------
			// 카드 생성
			var cardData = CardDataRepository.GetCardData(card.Name);

			// Base HP and attack are calculated with the duel's enhance table. The same HP value
			// is used both for the recruit message and for the later HP update.
			var hp = EvtaRel.Duel.Character.CalculateBaseHp(duel.DuelType, card, cardData, duel.CardEnhanceTable.EnhanceTable);
			var attack = EvtaRel.Duel.Character.CalculateBaseAttack(duel.DuelType, card, cardData, duel.CardEnhanceTable.EnhanceTable);

			messages.Add(duration, new RecruitCharacterMessage()
				{
					SlotEnum = slotEnum,
					CardToRecruit = card,
					Hp = hp,
					
					PresentationData = CardDataRepository.GetCardPresentationData(card.Name).Common.Appear
				});

			// 소환된 캐릭터의 연출시간만큼 scedule을 미룬다.
			// 소환 연출 도중에 공격력등이 보이는 문제 수정
			var presentationData = CardDataRepository.GetCardPresentationData(card.Name);
			// Because duration advances here, the attack and HP messages below are queued at the
			// end of the appear presentation.
			duration += presentationData.GetRecruitDuration();

			messages.Add(duration, new SetCharacterAttackMessage()
				{
					CardID = card.CardId,
					Attack = attack
				});

			messages.Add(duration, new SetCharacterHpMessage()
				{
					CardID = card.CardId,
					Hp = hp
				});
		}
	}
}
