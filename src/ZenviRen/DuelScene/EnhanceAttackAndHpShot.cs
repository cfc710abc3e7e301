/*
 * Shows floating attack and HP bonuses on a card, adding no duration.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;
	using EvtaRel;
	using EvtaRel.Duel.Execution;
	using UnityEngine;

	public class EnhanceAttackAndHpShot : PresentationShotBase
	{
		public EnhanceAttackAndHpShot(int cardId, int hpEnhance, int attackEnhance)
		{
			// When both bonuses are zero, no message is posted.
			if (attackEnhance != 0 || hpEnhance != 0)
				this.messages.Add(this.duration, new ShowCharacterFloatingMessage { CardID = cardId, LifeBonus = hpEnhance, PowerBonus = attackEnhance });
		}
	}
}
