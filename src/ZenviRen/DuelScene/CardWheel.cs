/*
 * Runs a sideways slot-machine strip of cards for one player. Handlers that match playerNo load a
 * deck, start a spin, ask for a stop on a named card, mark cards and remove them.
 * insertedCardInfos holds the deck, and nextSwitchCardIndex steps through it in a loop to give
 * each new slot its card. FixedUpdate moves the slots, destroys those past the edge and refills
 * the strip to slotCount. A stop takes effect only when the named card reaches the center pivot; a
 * shake then plays, and FinalizeWheel snaps that slot to center and runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene {
	public partial class CardWheel : MonoBehaviour {
		/// <summary>
		/// Init runs first so the slot list and pivots exist before the wheel is registered with
		/// GameSystem; OnDestroy undoes the registration.
		/// </summary>
		private void Start() {
			Init();
			GameSystem.RegisterObject(this);
		}

		private void OnDestroy() {
			GameSystem.UnregisterObject(this);
		}

		private void FixedUpdate() {
			if (isSpinning) {
				// Slots past the edge are gathered here and removed after the loop, so
				// cardWheelSlots is not shortened while it is being indexed.
				List<CardWheelSlot> destroySlots = new List<CardWheelSlot>();
				for (int i = 0; i < cardWheelSlots.Count; ++i) {
					CardWheelSlot slot = cardWheelSlots[i];
					RectTransform rect = slot.Rect;

					// Each step moves a slot by speed times the fixed step, with the sign from
					// GetSpeed: speed 500 with a left spin and a 0.02 s step moves it 10 units
					// left.
					rect.anchoredPosition += new Vector2(Time.fixedDeltaTime * GetSpeed(), 0);

					if (CheckWheelEnd(rect)) {
						destroySlots.Add(slot);
					}

					// Any copy of the stop card within 0.1 of the center pivot sets the index that
					// FinalizeWheel later snaps to center.
					if (isReadyForStop && slot.CardName.Equals(stopCardName)) {
						if (Mathf.Abs(rect.anchoredPosition.x - centerPivot.anchoredPosition.x) < 0.1f) {
							stoppingIndex = i;
							GiveEndShake();
						}
					}
				}

				foreach (CardWheelSlot slot in destroySlots) {
					cardWheelSlots.Remove(slot);
					Destroy(slot.gameObject);
				}
			}

			// This runs even when the wheel is still, so the strip always refills to slotCount.
			// Each new slot takes the next deck card, or shows its back if the deck is empty.
			while (cardWheelSlots.Count < slotCount) {
				CardWheelSlot slot = AddSlot();
				CardSlotInfo slotInfo = GetNextCard();
				if (slotInfo == null) {
					slot.SetState(CardSlotState.BackSide);
				} else {
					slot.SetSlot(slotInfo.Card.CardName, slotInfo.Card.Level, slotInfo.SlotState);
				}
			}
		}

		public void SetPlayer(PlayerNo playerNo) {
			this.playerNo = playerNo;
		}

		[Handler]
		private void OnHandle(SetCardWheelMessage msg) {
			if (msg.Player != playerNo) {
				return;
			}

			var deck = msg.Deck;
			FillCardSlots(deck);
		}

		[Handler]
		private void OnHandle(SpinWheelMessage msg) {
			if (msg.Player != playerNo) {
				return;
			}

			SpinWheel();
		}

		[Handler]
		private void OnHandle(StopWheelAtMessage msg) {
			if (msg.Player != playerNo) {
				return;
			}

			// Further stop requests are ignored until FinalizeWheel clears isStopping.
			if (isStopping) {
				return;
			}

			StopWheelAt(msg.CardName, msg.OnStopWheel);
		}

		[Handler]
		private void OnHandle(SelectCharacterFromCardWheelMessage msg) {
			if (msg.Player != playerNo) {
				return;
			}

			ChangeCardState(msg.CardName, msg.IsCenter
				? CardSlotState.Selected
				: CardSlotState.Neighboring);
		}

		[Handler]
		private void OnHandle(RemoveCharacterFromCardWheelMessage msg) {
			if (msg.Player != playerNo) {
				return;
			}

			// Names are collected first because RemoveCard changes insertedCardInfos, which can't
			// change while this foreach walks it.
			var removeCardNameList = new List<string>();
			foreach (CardSlotInfo cardInfo in insertedCardInfos) {
				if (cardInfo.SlotState == CardSlotState.Selected || cardInfo.SlotState == CardSlotState.Neighboring) {
					removeCardNameList.Add(cardInfo.Card.CardName);
				}
			}

			foreach (string cardName in removeCardNameList) {
				RemoveCard(cardName);
			}

			// FillGap is passed to Chore.Execute to close the holes left after the removed slots
			// leave cardWheelSlots.
			Chore.Execute(FillGap);
		}

		private void Init() {
			// The wheel is treated as the local player's only if its object is named exactly
			// MyWheel; this picks the portal layout in SetWheelPortals.
			isMyWheel = transform.name.Equals("MyWheel");
			cardSlotRect = gameObject.FindChild<RectTransform>("CardSlots");
			cardSlotPivot = gameObject.FindChild<RectTransform>("CardSlotPivot");
			centerPivot = transform.FindChildByName<RectTransform>("CenterPivot");

			// Slots already placed under CardSlotPivot are adopted first, so Reset only adds or
			// removes slots to reach slotCount.
			var slots = cardSlotPivot.GetComponentsInChildren<CardViewImage>();
			foreach (var slot in slots) {
				var wheelSlot = slot.transform.GetOrAddComponent<CardWheelSlot>();
				cardWheelSlots.Add(wheelSlot);
			}

			Reset();
			SetWheelPortals();
		}

		private void Reset() {
			insertedCardInfos.Clear();

			while (cardWheelSlots.Count < slotCount) {
				AddSlot();
			}

			while (cardWheelSlots.Count > slotCount) {
				RemoveLastSlot();
			}

			// For slotCount 5 the pivot index is 2, giving offsets -2 to 2. For 4 it is 1, giving
			// -1 to 2, so an even count puts the extra slot toward the end of the list.
			bool isEven = slotCount % 2 == 0;
			int pivotIdenx = isEven ? slotCount / 2 - 1 : slotCount / 2;
			for (int i = 0; i < cardWheelSlots.Count; ++i) {
				CardWheelSlot wheelSlot = cardWheelSlots[i];

				wheelSlot.SetSlot(string.Empty, 1, CardSlotState.Standard);

				int offset = i - pivotIdenx;
				wheelSlot.Rect.anchoredPosition = new Vector2(GetSlotGapOffset() * offset, 0);

				// Sibling order follows list order, so later slots draw on top of earlier ones.
				wheelSlot.transform.SetAsLastSibling();
			}
		}

		private void FillCardSlots(List<CardInfo> deck) {
			if (deck == null) {
				return;
			}

			// AddCard skips names already present, so repeated cards in the deck give one entry
			// each.
			insertedCardInfos.Clear();
			foreach (var cardInfo in deck) {
				AddCard(cardInfo);
			}

			// Restarting the cursor makes the visible slots show the deck from its first card, in
			// list order.
			nextSwitchCardIndex = 0;
			foreach (var cardSlot in cardWheelSlots) {
				CardSlotInfo info = GetNextCard();
				if (info == null) {
					cardSlot.SetState(CardSlotState.BackSide);
				} else {
					cardSlot.SetSlot(info.Card.CardName, info.Card.Level, info.SlotState);
				}
			}
		}

		private void SpinWheel() {
			currentSpeed = spinSpeed;
			isSpinning = true;
		}

		private void StopWheelAt(string cardName, Action onStop = null) {
			// A stop on a card not in the deck is ignored, leaves isStopping false and never calls
			// onStop.
			if (!insertedCardInfos.Exists(x => x.Card.CardName.Equals(cardName))) {
				return;
			}

			isReadyForStop = true;
			isStopping = true;
			stopCardName = cardName;
			onStopWheel = onStop;
		}

		private void AddCard(CardInfo cardInfo) {
			if (insertedCardInfos.Exists(x => x.Card.CardName.Equals(cardInfo.CardName))) {
				return;
			}

			insertedCardInfos.Add(new CardSlotInfo {
				Card = cardInfo,
				SlotState = CardSlotState.Standard,
			});
		}

		private void RemoveCard(string cardName) {
			if (!insertedCardInfos.Exists(x => x.Card.CardName.Equals(cardName))) {
				return;
			}

			int removeIndex = insertedCardInfos.FindIndex(x => x.Card.CardName.Equals(cardName));
			insertedCardInfos.RemoveAt(removeIndex);

			// With the deck empty, every slot shows its back, and GetNextCard returns null for new
			// slots.
			if (insertedCardInfos.Count == 0) {
				foreach (var cardSlot in cardWheelSlots) {
					nextSwitchCardIndex = -1;
					cardSlot.SetState(CardSlotState.BackSide);
				}

				return;
			}

			// Keeps the cursor on the same next card. A removal before it moves it back one:
			// cursor 3, removed index 1, four cards left gives 2. A removal at or after it only
			// wraps: cursor 4, removed index 4 from five gives 4 % 4 = 0.
			if (removeIndex >= nextSwitchCardIndex) {
				nextSwitchCardIndex = nextSwitchCardIndex % insertedCardInfos.Count;
			} else {
				nextSwitchCardIndex = (nextSwitchCardIndex - 1) % insertedCardInfos.Count;
			}

			// Each copy of the card leaves cardWheelSlots at once, so FixedUpdate and FillGap skip
			// it. It fades for 0.7 s and is destroyed after the same delay.
			List<CardWheelSlot> slots = cardWheelSlots.FindAll(x => x.CardName.Equals(cardName));
			foreach (CardWheelSlot slot in slots) {
				CardWheelSlot targetSlot = slot;
				cardWheelSlots.Remove(targetSlot);
				targetSlot.SetState(CardSlotState.Clear);
				DOVirtualEx.DelayedCallFix(0.7f, () => {
					Destroy(targetSlot.gameObject);
				});
			}
		}

		/// <summary>
		/// A new slot sits one gap past the current last slot, on the side opposite the spin. The
		/// first slot goes to 0 for a left spin, or to slotGap * (slotCount - 1) otherwise.
		/// </summary>
		private CardWheelSlot AddSlot() {
			CardWheelSlot slot = CreateSlot();
				
			// wheel slot create
			if (cardWheelSlots.Count > 0) {
				var slotTurn = cardWheelSlots.LastElement();
				slot.Rect.anchoredPosition = slotTurn.Rect.anchoredPosition + new Vector2(GetSlotGapOffset(), 0);
			} else {
				slot.Rect.anchoredPosition = isLeftSpin
					? Vector2.zero
					: new Vector2(slotGap * (slotCount - 1), 0);
			}

			slot.transform.SetAsLastSibling();
			cardWheelSlots.Add(slot);
			return slot;
		}

		private void RemoveLastSlot() {
			if (cardWheelSlots.Count < 1) {
				return;
			}

			CardWheelSlot lastSlot = cardWheelSlots.LastElement();
			cardWheelSlots.RemoveLast();
			Destroy(lastSlot.gameObject);
		}

		/// <summary>
		/// After one fixed step, this finds the first pair of neighbors more than slotGap + 0.1
		/// apart. Every slot after it then tweens together over 0.4 s to sit whole gaps after the
		/// slot before the hole. With a left spin and gap 100, slots at 0, 100, 300, 400 give
		/// firstGapIndex 1, so they move to 200 and 300.
		/// </summary>
		private IEnumerator FillGap() {
			yield return WaitFor.FixedUpdate();

			Sequence seq = DOTween.Sequence();

			int firstGapIndex = -1;
			for (int i = 0; i < cardWheelSlots.Count; ++i) {
				if (i == 0) {
					continue;
				}

				if (firstGapIndex >= 0) {
					seq.Insert(0f,
						cardWheelSlots[i].Rect.DOAnchorPosX(
							cardWheelSlots[firstGapIndex].Rect.anchoredPosition.x + GetSlotGapOffset() * (i - firstGapIndex),
							0.4f));
				}
				else {
					Vector2 prevAnchor = cardWheelSlots[i-1].Rect.anchoredPosition;
					if (Mathf.Abs(prevAnchor.x - cardWheelSlots[i].Rect.anchoredPosition.x) > slotGap + 0.1f) {
						firstGapIndex = i - 1;
						seq.Insert(0f,
							cardWheelSlots[i].Rect.DOAnchorPosX(
								cardWheelSlots[firstGapIndex].Rect.anchoredPosition.x + GetSlotGapOffset() * (i - firstGapIndex),
								0.4f));
					}
				}
			}
		}

		/// <summary>
		/// Movement stops at once. The punch moves the CardSlotPivot container rather than the
		/// slots, and its direction follows the spin sign.
		/// </summary>
		private void GiveEndShake() {
			isSpinning = false;
			
			float shakeStrength = DB.PresentationDataRepository.Data.SlotMachineData.WheelShakeStrength;
			int shakeVibrato = DB.PresentationDataRepository.Data.SlotMachineData.WheelShakeVibrato;
			float shakeDur = DB.PresentationDataRepository.Data.SlotMachineData.WheelShakeDuration;

			float strength = isLeftSpin ? -shakeStrength : shakeStrength;
			
			cardSlotPivot.DOPunchAnchorPos(new Vector2(strength, 0), shakeDur, shakeVibrato, 1f).OnComplete(() => {
				FinalizeWheel();
			});
		}

		/// <summary>
		/// All slots move by the same offset so the stop slot lands exactly on the center pivot.
		/// The flags are cleared only after the callback, so a stop request raised inside it is
		/// ignored.
		/// </summary>
		private void FinalizeWheel() {
			Vector2 centerOffset = centerPivot.anchoredPosition - cardWheelSlots[stoppingIndex].Rect.anchoredPosition;
			foreach (CardWheelSlot slot in cardWheelSlots) {
				slot.Rect.anchoredPosition += centerOffset;
			}

			onStopWheel?.Invoke();
			isStopping = false;
			isReadyForStop = false;
			isSpinning = false;
		}

		/// <summary>
		/// A slot is off the strip once it is more than half the CardSlots width plus one gap past
		/// center, on the side the wheel spins toward. With width 600 and gap 100, a left-spinning
		/// slot goes below x = -400.
		/// </summary>
		private bool CheckWheelEnd(RectTransform rect) {
			return isLeftSpin
				? rect.anchoredPosition.x < -cardSlotRect.sizeDelta.x / 2 - slotGap
				: rect.anchoredPosition.x > cardSlotRect.sizeDelta.x / 2 + slotGap;
		}

		private float GetSpeed() {
			return isLeftSpin ? -currentSpeed : currentSpeed;
		}

		private float GetSlotGapOffset() {
			return isLeftSpin ? slotGap : -slotGap;
		}

		/// <summary>
		/// Deals cards in a loop: with three cards it returns indices 0, 1, 2, 0 and so on. It
		/// returns null when the deck is empty.
		/// </summary>
		private CardSlotInfo GetNextCard() {
			if (insertedCardInfos.Count < 1) {
				return null;
			}

			CardSlotInfo info = insertedCardInfos[nextSwitchCardIndex];
			nextSwitchCardIndex = (nextSwitchCardIndex + 1) % insertedCardInfos.Count;
			return info;
		}

		/// <summary>
		/// If a slot exists, the first one is cloned under its own parent. Only with an empty list
		/// is the prefab loaded, scaled and put under CardSlotPivot.
		/// </summary>
		private CardWheelSlot CreateSlot() {
			if (cardWheelSlots.Count > 0) {
				var ret = Instantiate(cardWheelSlots[0].gameObject, cardWheelSlots[0].transform.parent);
				return ret.GetOrAddComponent<CardWheelSlot>();
			}

			var wheelSlotRes = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Compact_RT");
			if (wheelSlotRes == null) {
				return null;
			}

			var wheelSlot = Instantiate(wheelSlotRes, cardSlotPivot);
			wheelSlot.transform.localScale = Vector3.one * 0.006f;
			CardWheelSlot ret2 = wheelSlot.AddComponent<CardWheelSlot>();
			return ret2;
		}

		/// <summary>
		/// Sets the stored state and every on-strip slot with that name; unknown names are ignored.
		/// </summary>
		private void ChangeCardState(string cardName, CardSlotState slotState) {
			var targetCardInfo = insertedCardInfos.Find(x => x.Card.CardName.Equals(cardName));
			if (targetCardInfo == null) {
				return;
			}

			targetCardInfo.SlotState = slotState;
			foreach (var cardSlot in cardWheelSlots) {
				if (cardSlot.CardName.Equals(targetCardInfo.Card.CardName)) {
					cardSlot.SetState(slotState);
				}
			}
		}

		/// <summary>
		/// The left portal becomes the first child of CardSlots and the right one the last, so they
		/// draw before and after its other children. The opponent's portals also set their first
		/// child's canvas sortingOrder to -4.
		/// </summary>
		private void SetWheelPortals() {
			var portalRes = BundleResources.Load<GameObject>("Prefabs/FX/Fx_UI_SlotPortal_A");
			if (isMyWheel) {
				var portalLeft_My = Instantiate(portalRes, cardSlotRect);
				var rect_Left_My = portalLeft_My.GetComponent<RectTransform>();
				SetRectPivot(rect_Left_My, true);
				rect_Left_My.anchoredPosition = new Vector2(0.14f, 0);
				rect_Left_My.localEulerAngles = new Vector3(0, 90, 0);
				rect_Left_My.SetAsFirstSibling();

				var portalRight_My = Instantiate(portalRes, cardSlotRect);
				var rect_Right_My = portalRight_My.GetComponent<RectTransform>();
				SetRectPivot(rect_Right_My, false);
				rect_Right_My.anchoredPosition = new Vector2(-0.11f, 0);
				rect_Right_My.localEulerAngles = new Vector3(17.56f, 106f, 0);
				rect_Right_My.SetAsLastSibling();
			} else {
				var portalLeft_Opp = Instantiate(portalRes, cardSlotRect);
				var rect_Left_Opp = portalLeft_Opp.GetComponent<RectTransform>();
				SetRectPivot(rect_Left_Opp, true);
				rect_Left_Opp.anchoredPosition = new Vector2(0.005f, 0);
				rect_Left_Opp.localEulerAngles = new Vector3(7.59f, 90, 0);
				rect_Left_Opp.SetAsFirstSibling();
				var canvas_Left_Opp = rect_Left_Opp.GetChild(0).GetComponent<Canvas>();
				canvas_Left_Opp.sortingOrder = -4;

				var portalRight_Opp = Instantiate(portalRes, cardSlotRect);
				var rect_Right_Opp = portalRight_Opp.GetComponent<RectTransform>();
				SetRectPivot(rect_Right_Opp, false);
				rect_Right_Opp.anchoredPosition = new Vector2(0.075f, 0);
				rect_Right_Opp.localEulerAngles = new Vector3(18.1f, 95.4f, 0);
				rect_Right_Opp.SetAsLastSibling();
				var canvas_Right_Opp = rect_Right_Opp.GetChild(0).GetComponent<Canvas>();
				canvas_Right_Opp.sortingOrder = -4;
			}
		}

		/// <summary>
		/// Anchors and pivot go to the middle of the left or right edge, so a later
		/// anchoredPosition is an offset from that edge.
		/// </summary>
		private void SetRectPivot(RectTransform rect, bool isLeft) {
			Vector2 objPivot = isLeft
				? new Vector2(0, 0.5f) //  LEFT
				: new Vector2(1, 0.5f); // RIGHT
			rect.anchorMax = objPivot;
			rect.anchorMin = objPivot;
			rect.pivot = objPivot;
			rect.anchoredPosition = Vector2.zero;
		}
	}
}
