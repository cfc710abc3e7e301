/*
 * Recreates a character in a slot from duel state, all at one instant. It is recruited at its max
 * HP, then its current HP and attack are set. No time is added.
 */
using EvtaRel;
using EvtaRel.Duel;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class UpdateCharacterShot : PresentationShotBase
	{
		public UpdateCharacterShot(Duel duel, SlotEnum slotEnum, EvtaRel.Duel.Character character)
		{
			var cardId = character.CardId;

			messages.Add(duration, new RecruitCharacterMessage()
				{
					SlotEnum = slotEnum,
					CardToRecruit = duel.FindCardDesc(cardId),
					Hp = character.MaxHP,

					PresentationData = CardDataRepository.GetCardPresentationData(character.Name).Common.Appear
				});

			// This must come after the recruit message, which used MaxHP; here a damaged character
			// is brought back down to its real HP.
			messages.Add(duration, new SetCharacterHpMessage()
				{
					CardID = cardId,
					Hp = character.GetHp()
				});

			messages.Add(duration, new SetCharacterAttackMessage()
				{
					CardID = cardId,
					Attack = character.GetAttack()
				});
		}
	}
}
