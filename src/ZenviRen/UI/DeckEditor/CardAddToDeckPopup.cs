/*
 * Shows a card's details together with a set of deck slot buttons. Clicking a slot dispatches
 * AddToDeck with that slot's index and the card's index, then closes the popup. Initialize must
 * run before any click, because AddToDeck reads the stored cardElement. Tapping the background
 * closes the popup without adding anything.
 */
using ZenviRen.Data;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;


namespace ZenviRen.UI.DeckEditor
{
	public class CardAddToDeckPopup : BasePopup
	{
		public class StopGlowCall:MessageBase
		{
			public int Index { get; set; }
		}




		[SceneObject("./Background")]
		BackgroundTrigger bgTrigger;
		[SceneObject("./CARD_Detail")]
		CardViewLayout cardView;
		[SceneObject("./DeckSlotList")]
		RectTransform slotListRoot;

		List<Button> slotList;

		ZenviRen.DeckEditor.CardElement cardElement;

		[SerializeField]
		float defaultPos = 193;
		[SerializeField]
		float contentPos = 215;

		protected override void Awake()
		{
			base.Awake();

			bgTrigger.AddListener(Close);

			slotList = new List<Button>(slotListRoot.GetComponentsInChildren<Button>());

			//Slot

			foreach (var slot in slotList)
			{
				// The slot index is each button's sibling index, captured once per button for its
				// click handler.
				int index = slot.transform.GetSiblingIndex();
				slot.onClick.AddListener(() =>
				{
					AddToDeck(index);
					Sound.SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Release");
				});
			}
		}




		[Melvezo.Handler]
		void Handler(StopGlowCall msg)
		{
			// Leaves NotEmptyBg active only on the slot at msg.Index. An index with no matching
			// slot hides every background.
			for (int i = 0; i < slotList.Count; i++)
			{
				var background = slotList[i].gameObject.FindChildByName("NotEmptyBg");
				background.SetActive(true);
				if (i != msg.Index)
				{
					background.SetActive(false);
				}
			}
		}

		public void Initialize(ZenviRen.DeckEditor.CardElement cardElement, bool isDefault)
		{
			this.cardElement = cardElement;
			//Detail View Update
			cardView.Set(cardElement.CardData, cardElement.Level);
			// Only y changes: 193 (defaultPos) when isDefault, otherwise 215 (contentPos). x is
			// kept.
			slotListRoot.anchoredPosition = slotListRoot.anchoredPosition.OverrideY(isDefault ? defaultPos : contentPos);

			Open();
		}

		void AddToDeck(int slotIndex)
		{
			var msg = new DeckEditor.DeckEditorMessage.AddToDeck
			{
				SlotIndex = slotIndex,
				CardIndex = cardElement.Index
			};
			msg.Dispatch();

			Close();
		}
	}
}
