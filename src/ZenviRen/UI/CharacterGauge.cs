/*
 * Shows a character's health and attack meters, resetting both to zero. Health is capped at
 * healthMax and attack at 9999. The range icon is shown only for range character cards.
 */
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public partial class CharacterGauge : MonoBehaviour
	{
		public void Init(int healthMax, EvtaRel.Data.CardType cardType_)
		{
			healthMeter.SetValueAndRange(0f, 0, healthMax);
			attackMeter.SetValueAndRange(0f, 0, 9999);
			rangeIconGroup.SetActive(cardType_ == EvtaRel.Data.CardType.RangeCharacterCard);
		}


		public void SetHPMax(int maxHP)
		{
			healthMeter.SetValueAndRange(0f, 0, maxHP);
		}
		public void SetHP(int value, float durationSec = 0.0f)
		{
			healthMeter.Value = value;
		}

		public void SetAttack(int value, int baseAtk, int enhancedAttack, float durationSec = 0.0f)
		{
			attackMeter.Value = value;
		}
	}
}
