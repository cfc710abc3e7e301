/*
 * Runs the deck editor's binder panel. It splits the binder's card list into rows for a scroll
 * view, shows the card count, and opens the sort and filter popups. Messages drive all of it.
 * ChangeBinder rebuilds the rows and ChangeDeck refreshes the visible items. Initialize, Sort and
 * ApplyFilter update the stored sort type and filter and their button labels. GoToBinderItem
 * scrolls to the row holding a named card, UpdateBinderCard refreshes one visible slot, and the
 * GetBinderCardSlot query returns a visible slot by card name. Row width comes from the static
 * BinderScrollItem.slotCount, which Awake sets from the screen aspect before scrollRect.Init.
 */
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;
using EvtaRel;
using ZenviRen.UI.Modal;
using ZenviRen.Localization;

namespace ZenviRen.UI.DeckEditor
{



	public class BinderContainer : MVUIPartBehaviour
	{


		public class Initialize : MessageBase
		{
			public SortType SortType;
			public FilterData FilterData;
		}

		public class GoToBinderItem : MessageBase
		{
			public string FindCardName;
		}

		/// <summary>
		/// The caller sets CardName. The handler here fills BinderCardSlot and answers true only on
		/// a match.
		/// </summary>
		public class GetBinderCardSlot : QueryBase
		{
			public string CardName;
			[Melvezo.QueryReply]
			public string FullPath;
			[Melvezo.QueryReply]
			public BinderCardSlot BinderCardSlot;
		}

		[SceneObject("./NumberOfCardsText")]
		Text cardCountText;
		[SceneObject("./SortPopupPos")]
		Transform sortPopupPos;
		[SceneObject("./SortButton")]
		Button sortButton;
		[SceneObject("./SortButton/Text")]
		Text sortButtonText;
		[SceneObject("./FilterButton")]
		Button filterButton;
		[SceneObject("./FilterButton/Text")]
		Text filterButtonText;
		[SceneObject("./Button_Reset")]
		Button resetButton;
		[SceneObject("./ScrollRect")]
		MVScrollRect scrollRect;
		[SceneObject("./NoResult")]
		GameObject noResult;

		/// <summary>
		/// Stays at Rarity until an Initialize or Sort message changes it.
		/// </summary>
		SortType sortType = SortType.Rarity;
		FilterData filterData;
		List<ZenviRen.DeckEditor.CardElement> currentCardList;

		protected override void Awake()
		{
			base.Awake();

			sortButton.onClick.AddListener(OnClickSortButton);
			filterButton.onClick.AddListener(OnClickFilterButton);
			resetButton.onClick.AddListener(OnClickResetButton);
            
			// A null filter sets the filter button label to the NotUse text.
			SetFilterData(null);
			//ScrollItem list
			float hWperRatio = (float)Screen.height / Screen.width;
			BinderScrollItem.slotCount = 4;
			if (hWperRatio <= 2)
			{
				BinderScrollItem.slotCount = 3;
			}
			
			scrollRect.Init();
		}

		[Melvezo.Handler]
		void Handler(Initialize msg)
		{
			SetSortType(msg.SortType);
			SetFilterData(msg.FilterData);
		}

		[Melvezo.Handler]
		void Handler(ZenviRen.DeckEditor.DeckEditorSceneModule.ChangeBinder msg)
		{
			currentCardList = msg.CardElementList;
			// Splits the cards into rows of slotCount. With slotCount 3, seven cards give rows of
			// 3, 3 and 1, and six cards give 3 and 3. The fresh empty set made after the last full
			// row is never added. An empty list gives no rows, and noResult is shown.
			var cardQue = new Queue<ZenviRen.DeckEditor.CardElement>(currentCardList);

			var scrollList = new List<BinderScrollData>();
			var currentScrollItemSet = new BinderScrollData { CardElementList = new List<ZenviRen.DeckEditor.CardElement>() };
			while (cardQue.Count > 0)
			{
				currentScrollItemSet.CardElementList.Add(cardQue.Dequeue());
				// A full row is added right away. The else-if adds the last partial row once the
				// queue is empty.
				if (currentScrollItemSet.CardElementList.Count >= BinderScrollItem.slotCount)
				{
					scrollList.Add(currentScrollItemSet);
					currentScrollItemSet = new BinderScrollData { CardElementList = new List<ZenviRen.DeckEditor.CardElement>() };
				}
				else if (cardQue.Count == 0)
				{
					scrollList.Add(currentScrollItemSet);
				}
			}

			var tuMsg = GameSystem.FindModule<TutorialModule>();
			var isTutorialPlaying = (tuMsg != null && tuMsg.IsPlaying);

			// During a tutorial, the data is set with zero duration instead of 0.5 s.
			float duration = isTutorialPlaying ? 0f: 0.5f;

			scrollRect.SetData(scrollList, duration);
			scrollRect.SetAlignCenter();

			//CardCountText
			{
				string haveText = currentCardList.Count.ToString();
				// When the count differs from the total, for example because of a filter, it is
				// shown in orange, as in "12 / 40".
				if (currentCardList.Count != msg.TotalCardCount)
				{
					haveText = string.Format("<color=#FF4E00FF>{0}</color>", currentCardList.Count);
				}
				cardCountText.text = string.Format("{0} / {1}", haveText, msg.TotalCardCount);
			}

			noResult.SetActive(scrollList.Count == 0);
		}

		[Melvezo.Handler]
		void Handler(ZenviRen.DeckEditor.DeckEditorSceneModule.ChangeDeck msg)
		{
			// Refreshes the existing items in place without rebuilding the rows.
			scrollRect.UpdateItemList();
		}



		[Melvezo.Handler]
		void Handler(CardSortPopup.Sort msg)
		{
			SetSortType(msg.SortType);
		}

		[Melvezo.Handler]
		void Handler(DeckEditor.CardFilterPopup.ApplyFilter msg)
		{
			SetFilterData(msg.FilterData);
		}

		[Melvezo.Handler]
		bool Handler(GetBinderCardSlot msg)
		{
			// Searches only the items GetItemList returns and stops at the first slot whose card
			// name matches. With no match, it answers false.
			foreach (var scrollItem in scrollRect.GetItemList())
			{
				foreach (var card in (scrollItem as BinderScrollItem).slotList)
				{
					var cardData = card.CardData;
					if (cardData != null && cardData.name == msg.CardName)
					{

						msg.BinderCardSlot = card;
						return true;
					}
				}

			}
			return false;
		}

		[Melvezo.Handler]
		void Handler(GoToBinderItem msg)
		{
			// Searches the full row data, not just the instantiated items. The first row
			// containing the name is centered. With no match, nothing moves.
			var items = scrollRect.GetData();
			for (int i = 0; i < items.Count; i++)
			{
				var scrollData = items[i] as BinderScrollData;

				bool exits = scrollData.CardElementList.Exists(element => element.CardData.name == msg.FindCardName);
				if (exits)
				{
					

					var tuMsg = GameSystem.FindModule<TutorialModule>();
					var isTutorialPlaying = (tuMsg != null && tuMsg.IsPlaying);

					float duration = isTutorialPlaying ? 0f : 0.5f;

					scrollRect.MoveToItem(i, MVScrollRect.SnapPosition.Center, duration, true);
					return;
				}
			}
		}

		[Melvezo.Handler]
		void OnUpdateDeckCard(DeckEditor.DeckEditorMessage.UpdateBinderCard msg)
		{
			// Matches a slot by CardIndex against the element's Index and updates only the first
			// match. The scale-up plays only when the card is not in the deck.
			foreach (var scrollItem in scrollRect.GetItemList())
			{
				foreach (var card in (scrollItem as BinderScrollItem).slotList)
				{
					if (card.CardIndex == msg.CardElement.Index)
					{
						card.SetCard(msg.CardElement);
						if(!msg.CardElement.IsInDeck) {
							card.PlayCardScaleUp();
						}
						return;
					}
				}
			}
		}

		void SetSortType(SortType sortType)
		{
			this.sortType = sortType;
			sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(sortType);
		}

		void SetFilterData(FilterData filterData)
		{
			this.filterData = filterData;
			if (filterData != null && filterData.UseFilter)
				filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/Use");
			else
				filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/NotUse");
		}

		void OnClickSortButton()
		{
			Sound.SoundModule.PlayUISound(Sound.UISound.Click, sortButton.gameObject);
			// Offers every SortType except None, Level and Star.
			var listSortType = Enum.GetValues(typeof(SortType)).Cast<SortType>().ToList();
			listSortType.Remove(SortType.None);
			listSortType.Remove(SortType.Level);
			listSortType.Remove(SortType.Star);

			if (filterData != null)
			{
				// The Atk and Hp sorts are removed when filterData.CardType has neither bit 1 nor
				// bit 2 set, for example a CardType of 4. A null filter keeps them.
				var isShowCardAtkHp = (filterData.CardType & 1) > 0 || (filterData.CardType & 2) > 0;

				if (!isShowCardAtkHp)
				{
					listSortType.Remove(SortType.Atk);
					listSortType.Remove(SortType.Hp);
					listSortType.Remove(SortType.AtkHp);
				}
			}

			var sceneInfoViewButtons = new ZenviRen.DeckEditor.DeckEditorSceneModule.ViewButtons();
			// GetTime and Upradeable are removed only when the query is answered and the upgrade
			// button is hidden. This is the same condition BinderCardSlot uses to hide the gauge.
			if (sceneInfoViewButtons.Query() && !sceneInfoViewButtons.ViewUpgradeButton)
			{
				listSortType.Remove(SortType.GetTime);
				listSortType.Remove(SortType.Upradeable);
			}

			var msg = new ModalModule.OpenCardSortPopup
			{
				Current = sortType,
				List = listSortType,
				Position = sortPopupPos.position,
			};
			msg.Dispatch();
		}

		void OnClickFilterButton()
		{
			var msg = new ModalModule.OpenCardFilterPopup
			{
				FilterData = filterData
			};
			msg.Dispatch();
			Sound.SoundModule.PlayUISound(Sound.UISound.Click, filterButton.gameObject);
		}

		/// <summary>
		/// Reset does not change filterData here. It dispatches an ApplyFilter message carrying
		/// FilterData.None, and the sound plays on the filter button's GameObject.
		/// </summary>
		void OnClickResetButton()
		{
			Sound.SoundModule.PlayUISound(Sound.UISound.Click, filterButton.gameObject);
			var msg = new CardFilterPopup.ApplyFilter
			{
				FilterData = FilterData.None
			};
			msg.Dispatch();
		}
	}
}
