/*
 * Drives the deck panel of the deck editor: the buttons dispatch modal and scene messages, and the
 * [Handler] methods react to messages that set the deck type, name, leader, cards and validity
 * warning. The card list from ChangeDeck is kept index-aligned with the DeckCardSlot children
 * collected in Awake, and UpdateDeckCard patches single entries of both. A deck change is animated
 * as a back flip, a pause and a front flip unless it is the first fill or graphics are low
 * quality, and Dragable is false while that runs. A query finds the slot holding a named card.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using EvtaRel.Data;

using ZenviRen.ReddotIndicator;
using ZenviRen.DeckEditor;
using ZenviRen.UI.StateSelector;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Modal;
using static ZenviRen.ReddotMessage;

using Melvezo;
using IxmeZa;
using DG.Tweening;

namespace ZenviRen.UI.DeckEditor
{
	public class DeckContainer : MVUIPartBehaviour
	{
		[SceneObject("./DeckCardList")]
		Transform cardListRoot = null;

		[SceneObject("./Leader")]
		LeaderCardSlot leaderSlot = null;

		[SceneObject("./LeaderSelectButton")]
		Button leaderSelectButton = null;

		[SceneObject("./LeaderSelectButton")]
		StateSelector_V3 leaderButtonSelector = null;

		[SceneObject("./LeaderHp/LeaderHpText")]
		Text leaderHpText = null;

		[SceneObject("./Button_DeckSelect/Text")]
		Text deckSelectButtonText = null;

		[SceneObject("./Button_DeckSelect")]
		Button deckSelectButton = null;

		[SceneObject("./Button_EditDeckName")]
		Button changeDeckNameButton = null;

		[SceneObject("./DeleteDeckButton")]
		Button deleteDeckButton = null;

		[SceneObject("./AutoCompleteButton")]
		Button autoCompleteButton = null;

		[SceneObject("./DeckDetailViewButton")]
		private Button detailViewButton = null;

		[SceneObject("./WarningText")]
		private Text warningText = null;

		bool isFirst = true;

		string deckName;
		CardData leaderCardData;
		List<CardElement> deckCardList;
		List<DeckCardSlot> cardSlotList;
		DeckValidType deckValidType;
		DeckType deckType;

		public bool Dragable {
			get;
			private set;
		}

		protected override void Awake()
		{
			base.Awake();

			// Slots are gathered once in hierarchy order; slot i shows deckCardList[i], so every
			// list passed in ChangeDeck needs at least as many entries as there are slots.
			cardSlotList = new List<DeckCardSlot>(cardListRoot.GetComponentsInChildren<DeckCardSlot>());

			deckSelectButton.onClick.AddListener(() => {
				var call = new ModalModule.OpenDeckSelectDropdownPopup();
				// The dropdown is anchored at the button's screen position, converted through the
				// main camera.
				call.startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position);
				call.Rect = (deckSelectButton.transform as RectTransform).rect;
				call.useButton = true;
				call.Dispatch(null);
				SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
			});

			changeDeckNameButton.onClick.AddListener(() => {
				var call = new ModalModule.OpenChangeDeckNamePopup();
				call.DeckName = deckName;
				call.Dispatch(null);
				SoundModule.PlayUISound(UISound.Click, changeDeckNameButton.gameObject);
			});

			leaderSelectButton.onClick.AddListener(() => {
				var call = new DeckEditorSceneModule.CallLeaderSelectPopup();
				// Relies on a ChangeLeader message having set leaderCardData before the first
				// click.
				call.CurrentLeaderName = leaderCardData.name;
				call.Dispatch(null);

				// Opening the leader popup also clears the leader new mark, both through the
				// message and directly on this button.
				var leaderReddotClear = new RemoveLeaderIndicatorMessage();
				leaderReddotClear.Dispatch(null);
				leaderButtonSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);

				SoundModule.PlayUISound(UISound.Click, leaderSelectButton.gameObject);
			});

			deleteDeckButton.onClick.AddListener(() => {
				ModalModule.OpenDialogueMessage call = new ModalModule.OpenDialogueMessage();
				call.Description = LocalizationDataRepository.TranslateText("Text/DeckEditor/NEW/AskBeforeDeletingDeck");
				call.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
				call.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
				// DeleteDeck is dispatched only from the dialogue's confirm action.
				call.OnConfirmAction = () => { new DeckContainer.DeleteDeck().Dispatch(null); };
				call.Dispatch(null);

				SoundModule.PlayUISound(UISound.Click, deleteDeckButton.gameObject);
			});

			autoCompleteButton.onClick.AddListener(() =>
			{
				ModalModule.OpenDialogueMessage call = new ModalModule.OpenDialogueMessage();
				call.Description = LocalizationDataRepository.TranslateText("Text/AutoDeck/noticeMessage");
				call.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
				call.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
				call.OnConfirmAction = () => { new DeckContainer.AutoCompleteDeck().Dispatch(null); };
				call.Dispatch(null);

				SoundModule.PlayUISound(UISound.Click, autoCompleteButton.gameObject);
			});

			detailViewButton.onClick.AddListener(() =>
			{
				var call = new ModalModule.OpenDeckDetailViewPopup();
				call.DeckType = deckType;
				call.Dispatch(null);

				SoundModule.PlayUISound(UISound.Click, detailViewButton.gameObject);
			});

			// Dragging starts enabled and is turned off only while a deck flip sequence plays.
			Dragable = true;
		}

		[Handler]
		void Handler(DeckContainer.Initialize msg)
		{
			deckType = msg.DeckType;
			leaderButtonSelector.Set(msg.IsNewLeader ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
		}

		[Handler]
		void Handler(DeckEditorSceneModule.ChangeDeckName msg)
		{
			deckName = msg.DeckName;
			deckSelectButtonText.text = msg.DeckName;
		}

		[Handler]
		void Handler(DeckEditorSceneModule.ChangeLeader msg)
		{
			// The leader card is looked up by name, while the HP text comes from the message.
			leaderCardData = CardDataRepository.GetCardData(msg.LeaderName);
			leaderSlot.SetLeader(leaderCardData);

			FontManager.CheckDefaultFont(leaderHpText).text = msg.LeaderHP.ToString();

			//리더 변경시 보이스 출력
			if (msg.PlayVoice)
			{
				VoiceHelper.SelectedVoice selected = VoiceHelper.SelectFromVoicePool(msg.LeaderName);

				// The voice pool may give no selection, and then no voice plays.
				if (selected != null)
				{
					VoiceHelper.PlayVoiceAnywhere(selected.LeaderName, selected.VoiceType, selected.VoiceIndex);
				}
			}
		}

		[Handler]
		void Handler(DeckEditorSceneModule.ChangeDeck msg)
		{
			deckName = msg.DeckName;
			deckCardList = msg.CardElemList;

			deckSelectButtonText.text = deckName;

			// Empty slots are stored as null, so the filled count is the number of non-null
			// entries.
			var count = deckCardList.FindAll(card => card != null).Count;

			detailViewButton.interactable = (count > 0);

			// Auto-complete is allowed only when the deck is not full and the free slots can still
			// fit the zero-cost characters needed to reach 3. For example, 10 cards with no
			// zero-cost character give restCount 2 < zeroCostRestCount 3, so it is disabled; with
			// one such character 2 < 2 is false and it is enabled.
			var zeroCostCharacterCount = deckCardList.FindAll(card => (card != null) && (card.CardData.cost == 0) && (card.CardData.cardType.IsCharacterCard())).Count;
			var zeroCostRestCount = 3 - zeroCostCharacterCount;
			var restCount = 12 - count;

			autoCompleteButton.interactable = (count != 12) && !(restCount < zeroCostRestCount);

			bool isLowQuality = ZenviRen.GraphicsConfig.IsLowQuality;

			// On the first fill or with low-quality graphics, cards are set at once with no
			// animation.
			if (isFirst == true || isLowQuality == true)
			{
				for (var i = 0; i < cardSlotList.Count; i++)
				{	
				
					cardSlotList[i].SetCard(deckCardList[i]);
				}

				isFirst = false;
			}
			else
			{

				// A sequence still running from an earlier deck change is killed before a new one
				// is registered under the same key.
				ActiveTweenPool.Instance.Kill(this.GetHashCode());

				//D->B
				Sequence flipBacksideSequence = DOTween.Sequence();
				// Each slot turns to its back, or to the empty face if it will be empty, staggered
				// by i * Interval.
				for (var i = 0; i < cardSlotList.Count; i++)
				{
					var slot = cardSlotList[i];
					var seq = deckCardList[i] == null ? slot.GetFlipEmptySequence() : slot.GetFlipBacksideSequence();
					flipBacksideSequence.Insert(i * CardAnimationEx.Interval, seq);

				}

				//Wait
				Sequence waitSequence = DOTween.Sequence();
				// A tween that changes nothing and only lasts Delay seconds, used as a pause.
				waitSequence.Append(DOTween.To(() => { return 0f; }, v => { }, 0f, CardAnimationEx.Delay));

				// Cards are swapped while their backs are showing, so the front flip reveals the
				// new deck.
				waitSequence.AppendCallbackFix(() =>
				{	
					for (var i = 0; i < cardSlotList.Count; i++)
						cardSlotList[i].SetCard(deckCardList[i]);
				});

				//Sound
				Sequence flipFrontsideSequence = DOTween.Sequence();
				// The page-turn sound plays only when the first slot gets a card.
				if (deckCardList[0] != null)
				{
					flipFrontsideSequence.AppendCallbackFix(() =>
					{
						SoundModule.PlaySoundGroup("UI_Page_TurnOver", pitch : 0.95f, pitchRandomRange : 0.2f);
					});
				}

				//B<-F
				flipFrontsideSequence.Append(DOTween.To(() => { return 0f; }, v => { }, 0f, 0.00001f));
				// Empty slots are skipped and stay on the empty face from the first stage.
				for (var i = 0; i < cardSlotList.Count; i++)
				{
					if (deckCardList[i] == null)
						continue;

					flipFrontsideSequence.Insert(i * CardAnimationEx.Interval, cardSlotList[i].GetFlipFrontsideSequence());
				}

				Sequence sequence = DOTween.Sequence();
				// Dragable is false from the start of the combined sequence until it completes.
				sequence.OnStart(() => { this.Dragable = false; });
				sequence.Append(flipBacksideSequence);
				sequence.Append(waitSequence);
				sequence.Append(flipFrontsideSequence);
				sequence.OnComplete(() => { this.Dragable = true; });
				sequence.Play();

				// Registered under this component's hash code so the next ChangeDeck can kill it.
				ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);
			}
		}

		[Handler]
		void Handler(DeckEditorMessage.UpdateDeckCard msg)
		{
			// SlotIndex must be within both lists; only that slot is updated, and the button
			// states are recomputed by the same rule as in ChangeDeck.
			deckCardList[msg.SlotIndex] = msg.CardElement;

			cardSlotList[msg.SlotIndex].SetCard(msg.CardElement);
			cardSlotList[msg.SlotIndex].PlayCardScaleDown();

			var count = deckCardList.FindAll(card => card != null).Count;

			detailViewButton.interactable = (count > 0);

			var zeroCostCharacterCount = deckCardList.FindAll(card => (card != null) && (card.CardData.cost == 0) && (card.CardData.cardType.IsCharacterCard())).Count;
			var zeroCostRestCount = 3 - zeroCostCharacterCount;
			var restCount = 12 - count;

			autoCompleteButton.interactable = (count != 12) && !(restCount < zeroCostRestCount);
		}

		[Handler]
		void Handler(DeckEditorUI.DragBinderCard msg)
		{
			// The message is ignored if Awake has not built the slot list yet.
			if (cardSlotList == null)
				return;

			foreach (var deckCardSlot in cardSlotList)
				deckCardSlot.ShowDragEffect(msg.IsDrag);
		}

		[Handler]
		void Handler(DeckValidHelper.UpdateDeckValid msg)
		{
			deckValidType = msg.DeckValidType;

			// The IsNotFull warning shows how many cards are missing, ValidCount minus
			// CurrentCount (12 and 9 give 3); Valid and any unlisted state clear the text.
			switch (deckValidType)
			{
				case DeckValidType.Valid:
					FontManager.CheckDefaultFont(warningText).text = string.Empty;
					break;
				case DeckValidType.IsNotFull:
					FontManager.CheckDefaultFont(warningText).text = string.Format(LocalizationDataRepository.TranslateText("Text/DeckEditor/DeckValidType/Waring/IsNotFull"), (msg.ValidCount - msg.CurrentCount));
					break;
				case DeckValidType.ZeroCostCharacterLack:
					FontManager.CheckDefaultFont(warningText).text = string.Format(LocalizationDataRepository.TranslateText("Text/DeckEditor/DeckValidType/Waring/CharacterCardLack"));
					break;
				default:
					FontManager.CheckDefaultFont(warningText).text = string.Empty;
					break;
			}
		}

		[Handler]
		bool Handler(DeckContainer.GetDeckListCardSlot msg)
		{
			// The first slot in hierarchy order whose card name matches is returned in the reply;
			// if none match, the reply field is left unset and false is returned.
			foreach(var slot in cardSlotList)
			{
				CardData cardData = slot.CardData;

				if(cardData != null && cardData.name == msg.CardName)
				{
					msg.DeckCardSlot = slot;

					return true;
                }
			}

			return false;
		}

		/// <summary>
		/// Counts non-null entries and needs a ChangeDeck message to have set deckCardList first.
		/// </summary>
		public int GetDeckCardListCount()
		{
			return deckCardList.FindAll(card => card != null).Count;
		}

		#region Message

		/// <summary>
		/// Sets the deck type passed to the detail-view popup and whether the leader button shows
		/// the new mark.
		/// </summary>
		public class Initialize : MessageBase
		{
			public DeckType DeckType;
			public bool IsNewLeader;
		}

		/// <summary>
		/// Dispatched only after the user confirms the delete dialogue.
		/// </summary>
		public class DeleteDeck : MessageBase
		{
		}

		/// <summary>
		/// Dispatched only after the user confirms the auto-complete dialogue.
		/// </summary>
		public class AutoCompleteDeck : MessageBase
		{
		}

		#endregion

		#region Query

		/// <summary>
		/// CardName is the input and DeckCardSlot the reply filled by this container's query
		/// handler.
		/// </summary>
		public class GetDeckListCardSlot : QueryBase
		{
			public string CardName;
			[QueryReply]
			public DeckCardSlot DeckCardSlot;
		}
		#endregion
	}
}
