/*
 * Keeps a visual deck pile for one player as card-back clones stacked along local Z, with at most
 * maxCard shown. Initialize builds a full pile and registers for presentation messages. After
 * that, add and update messages for the same player either grow the pile with a drop tween or trim
 * it from the top, so Initialize must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

using Melvezo;

namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using EvtaRel;
	using Sound;
	public partial class Library : MonoBehaviour
	{
		public void Initialize(PlayerNo playerNo)
		{
			this.player = playerNo;

			// GetComponentsInChildren also returns this transform itself, hence the skip; every
			// descendant it finds is destroyed.
			foreach (var child in this.transform.GetComponentsInChildren<Transform>())
			{
				if (child == this.transform)
				{
					continue;
				}
				Destroy(child.gameObject);
			}
			this.libraryCards = new List<GameObject>();
			for (int i = 0; i < maxCard; ++i)
			{
				var newCard = this.CreateNewCard();
				// Card i sits at offset * i, so list order matches stack order and the last entry
				// is the top card.
				newCard.transform.localPosition = new Vector3(0f, 0f, offset * this.libraryCards.Count);

				this.libraryCards.Add(newCard);
			}
			Handlers.Add(this);
		}

		public Transform GetTopTransform()
		{
			// Both ends index the list directly, so at least one card must be present.
			return this.libraryCards[this.libraryCards.Count - 1].transform;
		}

		public Transform GetBottomTransform()
		{
			return this.libraryCards[0].transform;
		}

		void OnHandlePresentation(AddCardsToLibraryMessage msg)
		{
			if (this.player == msg.Player)
			{
				this.AddLibraryCards(msg.Count);
			}
		}

		void OnHandlePresentation(UpdateLibraryMessage msg)
		{
			if (this.player == msg.Player)
			{
				this.UpdateCount(msg.Count);
			}
		}

		public int GetLibraryCount()
		{
			return this.libraryCards.Count;
		}

		public void UpdateCount(int count)
		{
			int displayCount = count <= maxCard ? count : maxCard;
			int libraryCount = this.libraryCards.Count;
			if (displayCount < libraryCount)
			{
				for (int i = 0; i < libraryCount - displayCount; ++i)
				{
					this.RemoveLibraryCard();
				}
			}
			else if (displayCount > libraryCount)
			{
				// Passes the target count, not the difference, because AddLibraryCards subtracts
				// the current count itself.
				this.AddLibraryCards(displayCount);
			}
		}

		public void AddLibraryCards(int count)
		{
			int displayCount = count <= maxCard ? count : maxCard;
			// Example: maxCard 30, 10 cards shown, count 40 clamps to 30, minus 10 gives 15 new
			// cards; at zero or below no card is made, yet the empty sequence is still queued and
			// the sound still plays.
			displayCount -= this.libraryCards.Count;
			var presentalSeq = DOTween.Sequence();
			for (int i = 0; i < displayCount; ++i)
			{
				float offsetPos = offset * this.libraryCards.Count;

				var newCard = this.CreateNewCard();
				newCard.transform.localPosition = new Vector3(0f, 0f, startHeight + offsetPos);
				// Joined tweens run together, and each one lasts dropTweenDuration split by the
				// number of new cards.
				presentalSeq.Join(newCard.transform.DOLocalMoveZ(offsetPos, dropTweenDuration / displayCount));
				this.libraryCards.Add(newCard);
			}
			Holder.Add(presentalSeq);
			SoundModule.PlaySoundGroup("Card_Gotolibrary");
		}

		void RemoveLibraryCard()
		{
			GameObject last = this.libraryCards.RemoveLast();
			Destroy(last);
		}

		GameObject CreateNewCard()
		{
			GameObject newCard = Instantiate(this.cardBackImage.gameObject, this.gameObject.transform);
			return newCard;
		}
	}
}
