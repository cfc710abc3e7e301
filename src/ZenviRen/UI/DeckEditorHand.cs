/*
 * Lays out a deck editor's hand as a fan of up to 12 card objects on an arc. Cards are kept sorted
 * by cost and then name: the same insert index goes into the cards list and the child order, and
 * each card is also filed under the caller's card-list index for later lookup, update and removal.
 * Every change recomputes arc positions from the child count, tweening them except during initial
 * loading, while updateLock keeps UpdatePositions from running as the collections and children
 * change.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.DeckEditor;
using EvtaRel.Data;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.UI
{
	public partial class DeckEditorHand : HandBase
	{
		private static readonly int MAX_CARD = 12;

		public DeckEditorHand()
		{
			// These base-class fields set the duration and easing of every add, remove and
			// recentering tween here.
			addTweenDuration = 0.25f;
			addTweenEase = Ease.OutCubic;
		}

		public int NumHandCards
		{
			get
			{
				// Counts child objects, so a card counts as soon as it is instantiated and stops
				// counting once it is detached.
				return transform.childCount;
			}
		}

		public void Initialize()
		{
			updateLock = true;

			cards = new List<CardElement>();
			indexTransformDictionary = new Dictionary<int, Transform>();
			indexCardDictionary = new Dictionary<int, CardElement>();
			csPrefab = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Hand");

			// Stored so AlignToCenter can tween CenterAngle back after it is changed elsewhere.
			originalCenterAngle = CenterAngle;

			updateLock = false;

			handCanvas = gameObject.GetComponentInParent<Canvas>();
			
			// HideHand relies on handCanvas, so the canvas must be found first.
			HideHand();
		}

		/// <summary>
		/// Builds a card without tweens or a CardView update and leaves it inactive; false means
		/// the hand was already full.
		/// </summary>
		public bool AddCardAtInit(CardElement card, int level, int cardListIdx)
		{
			if (NumHandCards >= MAX_CARD)
			{
				return false;
			}

			updateLock = true;

			int newIdx = FindAddIndex(card);
			cards.Insert(newIdx, card);

			GameObject handCard = Instantiate(csPrefab, transform);
			handCard.transform.SetSiblingIndex(newIdx);
			handCard.AddComponent<RaycastTarget>();
            handCard.AddComponent<UGUIAssistant>().SetEventName("CardSprite");
            handCard.SetActive( false );

			handCard.transform.localPosition = CalculatePosition(newIdx);
			handCard.transform.localRotation = CalculateRotation(newIdx);
			handCard.transform.localScale = new Vector3(CardSpriteScale, CardSpriteScale, 1.0f);


			// The new card is already a child, so the other cards' slots use the enlarged count
			// and all spacing shifts at once.
			for (int idx = 0; idx < NumHandCards; ++idx)
			{
				if (idx == newIdx)
				{
					continue;
				}

				Transform other = transform.GetChild(idx);

				other.transform.localPosition = CalculatePosition(idx);
				other.transform.localRotation = CalculateRotation(idx);
			}


			// dictionary info for external access
			indexTransformDictionary[cardListIdx] = handCard.transform;
			// Keys are the caller's card-list index, not the hand position; reusing a key
			// overwrites its entry.
			indexCardDictionary[cardListIdx] = card;

			updateLock = false;

			return true;
		}

		public bool AddCard(CardElement card, int level, int cardListIdx)
		{
			if (NumHandCards >= MAX_CARD)
			{
				return false;
			}

			updateLock = true;

			int newIdx = FindAddIndex(card);
			cards.Insert(newIdx, card);

			GameObject handCard = Instantiate(csPrefab, transform);
			handCard.transform.SetSiblingIndex(newIdx);
			handCard.AddComponent<RaycastTarget>();
            handCard.AddComponent<UGUIAssistant>().SetEventName("CardSprite");

			CardView view = handCard.GetComponent<CardView>();
			view.Set(card.CardData, level);

			// set position immediately
			handCard.transform.localPosition = CalculatePosition(newIdx);
			// Starting turned 90 degrees about Y puts the card edge-on, and the rotation tween
			// then turns it face-on in its slot.
			handCard.transform.localRotation = CalculateRotation(newIdx) * Quaternion.Euler(0, 90, 0);
			handCard.transform.localScale = new Vector3(CardSpriteScale, CardSpriteScale, 1.0f);

			// tween only rotation
			handCard.transform.DOLocalRotate(CalculateRotation(newIdx).eulerAngles, addTweenDuration).SetEase(addTweenEase);

			// tween shift positions of other cards
			for (int idx = 0; idx < NumHandCards; ++idx)
			{
				if (idx == newIdx)
				{
					continue;
				}

				Transform other = transform.GetChild(idx);

				other.transform.DOLocalMove(CalculatePosition(idx), addTweenDuration).SetEase(addTweenEase);
				other.transform.DOLocalRotate(CalculateRotation(idx).eulerAngles, addTweenDuration).SetEase(addTweenEase);
			}


			// dictionary info for external access
			indexTransformDictionary[cardListIdx] = handCard.transform;
			indexCardDictionary[cardListIdx] = card;

			updateLock = false;

			return true;
		}

		public void RemoveCard(int index)
		{
			updateLock = true;

			// An unknown index still clears updateLock before returning.
			if (!indexTransformDictionary.ContainsKey(index))
			{
				updateLock = false;
				return;
			}

			// remove from hierarchy & dictionary
			Transform handCardTransform = indexTransformDictionary[index];
			indexTransformDictionary.Remove(index);

			// destroy
			handCardTransform.SetParent(null);
			// Detaching above drops childCount at once, whereas Destroy only takes effect at the
			// end of the frame, so the loop below lays out only the remaining cards.
			Destroy(handCardTransform.gameObject);

			// remove & reposition in component
			CardElement card = indexCardDictionary[index];
			cards.Remove(card);
			indexCardDictionary.Remove(index);

			// reset positions
			for (int idx = 0; idx < NumHandCards; ++idx)
			{
				Transform handCard = transform.GetChild(idx);

				handCard.transform.DOLocalMove(CalculatePosition(idx), addTweenDuration).SetEase(addTweenEase);
				handCard.transform.DOLocalRotate(CalculateRotation(idx).eulerAngles, addTweenDuration).SetEase(addTweenEase);
			}

			updateLock = false;
		}

		public void ResetHand()
		{
			updateLock = true;

			// Both add methods file each card here, so this loop destroys every card they created.
			foreach (KeyValuePair<int, Transform> item in indexTransformDictionary)
			{
				Transform handCard = item.Value;
				handCard.SetParent(null);
				Destroy(handCard.gameObject);
			}

			indexTransformDictionary = new Dictionary<int, Transform>();

			cards = new List<CardElement>();
			indexCardDictionary = new Dictionary<int, CardElement>();

			updateLock = false;
		}

		public void UpdateCardSpriteView(int index, CardElement card, int level)
		{
			CardView view = null;

			// A linear scan that acts as a key lookup; an unknown index leaves every view
			// untouched.
			foreach (KeyValuePair<int, Transform> kv in indexTransformDictionary)
			{
				if (kv.Key != index)
				{
					continue;
				}

				view = kv.Value.gameObject.GetComponent<CardView>();

				break;
			}

			if (view != null)
			{
				view.Set(card.CardData, level);
			}
		}

		public int GetCardListIdx(Transform tr)
		{
			// Stays -1 when the transform belongs to no filed card.
			int listIdx = -1;

			foreach (KeyValuePair<int, Transform> item in indexTransformDictionary)
			{
				if (item.Value != tr)
				{
					continue;
				}

				listIdx = item.Key;

				break;
			}

			return listIdx;
		}

		public List<string> GetDeckList()
		{
			// Names come out in hand order, cost first and then name.
			return cards.Select(card => card.CardData.name).ToList();
		}

		public void AlignToCenter()
		{
			// Each tween step writes CenterAngle and re-lays out the hand, so the cards follow the
			// center back to its stored angle.
			DOTween.To(() => CenterAngle, t => { CenterAngle = t; UpdatePositions(); }, originalCenterAngle, addTweenDuration)
				.SetEase(addTweenEase);
		}

		public override void UpdatePositions()
		{
			// Skipped while an add, remove or reset holds the lock, as the child list and
			// collections may disagree then.
			if (updateLock)
			{
				return;
			}

			for (int idx = 0; idx < NumHandCards; ++idx)
			{
				Transform handCard = transform.GetChild(idx);
				handCard.localPosition = CalculatePosition(idx);
				handCard.localRotation = CalculateRotation(idx);
				handCard.localScale = new Vector3(CardSpriteScale, CardSpriteScale, 1.0f);
			}
		}

		public override Vector3 CalculatePosition(int index)
		{
			float angle = GetAngle(index);

			var pos = new Vector3();

			pos.x = CenterX;
			pos.y = CenterY;

			// Angles run from the +Y axis toward +X, so 0 degrees is straight above the center and
			// positive angles move right.
			pos.x += Radius * Mathf.Sin(angle * Mathf.Deg2Rad);
			pos.y += Radius * Mathf.Cos(angle * Mathf.Deg2Rad);

			pos.z = -index;

			return pos;
		}

		public override Quaternion CalculateRotation(int index)
		{
			// Negated so the card's Z tilt follows its position on the arc.
			return Quaternion.Euler(0.0f, 0.0f, -GetAngle(index));
		}

		float GetAngle(int index)
		{
			// set angle by index
			float gap = Mathf.Min(HandAngleMax / NumHandCards, GapMaxAngle);
			float angle = gap * (index - (NumHandCards - 1) / 2.0f);

			// set angle by center
			angle += CenterAngle;

			return angle;
		}

		int FindAddIndex(CardElement card)
		{
			CardData toAdd = card.CardData;

			int index = 0;

			for (int idx = 0; idx < cards.Count; ++idx)
			{
				CardData addedCard = cards[idx].CardData;

				// Example: for a hand of cost 1 Zap, cost 3 Bolt and cost 5 Wall, adding cost 3
				// Arrow passes Zap, stops at Bolt because Arrow sorts first ignoring case, and
				// returns 1; a card with equal cost and name goes after the existing one.
				if (toAdd.cost < addedCard.cost)
				{
					break;
				}

				if (toAdd.cost == addedCard.cost && string.Compare(toAdd.name, addedCard.name, true) < 0)
				{
					break;
				}

				++index;
			}

			return index;
		}

		public void ShowHand()
		{
			handCanvas.gameObject.SetActive(true);
		}

		public void HideHand()
		{
			handCanvas.gameObject.SetActive(false);
		}
	}

}
