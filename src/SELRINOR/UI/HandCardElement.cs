/*
 * Wraps one card shown in a player's hand. Initialize stores the card description and owner and
 * clears the availability and discard flags, and the getters read card data, the hand position
 * and, through the DuelModule, how many slots the card can go into.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using ZenviRen.Data;
using ZenviRen;

namespace SELRINOR.UI
{
	partial class HandCardElement : MonoBehaviour
	{
		public bool MarkDiscard
		{
			get; set;
		}

		public bool IsAboveHand
		{
			get; set;
		}
		public bool IsAbleToReplace
		{
			// 이미 교체했거나 교체할 수 없는경우 false.
			get { return !CardDesc.IsReplaced && CardDesc.IsCardAvailable; }
		}

		public void Initialize(EvtaRel.CardDesc card, PlayerNo playerNo)
		{
			CardDesc = card;
			PlayerNo = playerNo;
			IsAvailable = false;
			MarkDiscard = false;
		}

		public int GetHandIndex()
		{
			// The hand index is the sibling order under the parent, so it changes when other cards
			// are reordered or removed.
			return transform.GetSiblingIndex();
		}

		public int GetCardID()
		{
			return CardDesc.CardId;
		}

		public string GetCardName()
		{
			return CardDesc.Name;
		}

		public CardType GetCardType()
		{
			return CardDataRepository.GetCardData(CardDesc).cardType;
		}

		public int GetValidSlotCount()
		{
			DuelModule duelModule = GameSystem.FindModule<DuelModule>();

			// The count comes from the DuelModule's validated slot list for this owner and card
			// id, so it reflects the current board on each call.
			List<Slot> validatedSlots = duelModule.GetValidatedSlotList(PlayerNo, CardDesc.CardId);

			return validatedSlots.Count;
		}
	}
}
