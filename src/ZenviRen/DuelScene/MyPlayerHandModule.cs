/*
 * Manages the local player's hand during a duel. A Hand holds the card data, handBehaviour
 * displays it and pool supplies card views, all created by Initialize, which must run before the
 * other members can do their work. Draw and add messages insert cards, while use and remove
 * messages take them out. After each insert, UpdateDisable recomputes which cards may be played
 * and sends the result for each card. Character changes on the board trigger UpdateSynergy, flag
 * and synergy queries are answered from the duel's player state, and taps on hand cards open the
 * detail popup subject to input lock, observer mode and per-popup permissions.
 */
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Sound;
using ZenviRen.Presentation;
using static ZenviRen.DuelScene.Leader;
using ZenviRen.Cutscene;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.DuelScene {
	public partial class MyPlayerHandModule : Module {
		/// <summary>
		/// Tracks which popups a tap on a hand card may open; it changes only through
		/// MyPlayerHandModuleSetPermissionMessage.
		/// </summary>
		HandModulePermissionStatus permissionStatus = new HandModulePermissionStatus();
		public enum CardUsage { Hand, Dummy, Detail }

		ObserverDuelModule observerDuelModule;

  		[Injection] DetailCardModule detailCardModule;
		[Injection] BattlefieldModule battlefield;

  		public PlayerNo PlayerNo { get; private set; }

    	public bool IsMyTurnAndPhase { get; set; }

		[SceneObject("Root/MyPlayerHandLayer")] Transform myPlayerHandLayer;
		public Transform Layer { get {return myPlayerHandLayer;} }
		
		Hand hand;
		HandCardPool pool;

		/// <summary>
		/// Set by InputLock messages; while true, taps on hand cards are ignored.
		/// </summary>
		bool inputLock;

		DuelModule duelModule;

		/// <summary>
		/// Observer mode means an ObserverDuelModule was found when Initialize ran.
		/// </summary>
		public bool IsObserveMode { get { return observerDuelModule != null; } }

		public bool IsObserveModeShowHand { get { return IsObserveMode && observerDuelModule.IsObserveModeShowHand; } }

		public void Initialize(DuelModule duelModule_, PlayerNo playerNo) {
            observerDuelModule = GameSystem.FindModule<ObserverDuelModule>();

			  myPlayerHandLayer.GetComponent<GraphicRaycaster>().ignoreReversedGraphics = false;

			  duelModule = duelModule_;
			  PlayerNo = playerNo;

			  // The pool uses its big-hand setting when discards are visualized or the stage is
			  // anything other than 100001; handBehaviour receives the same discard setting.
			  var isDiscardVisualized = duelModule.Duel.DuelType.IsDiscardVisualized();

			  var isBigHand = isDiscardVisualized || (duelModule.Duel.StageID != 100001);

			  hand = new Hand();
			  pool = new HandCardPool(isBigHand);
			  handBehaviour.Initialize(pool, isDiscardVisualized);
		}

		/// <summary>
		/// Preload and PreloadEnd pass straight to the pool, so they depend on Initialize having
		/// created it.
		/// </summary>
		public void Preload(List<KeyValuePair<string, int>> myCards) {
			  pool.Preload(myCards);
		}

		public void PreloadEnd() {
			  pool.PreloadEnd();
		}

		public void DespawnCard(string name, CardView cardView) {
			  pool.DespawnCard(name, cardView);
		}

		/// <summary>
		/// Returns the IDs of cards marked for discard, in hand order; the list is empty when none
		/// are marked.
		/// </summary>
		public List<int> GetDiscardIDList () {
			  var discardList = new List<int>();

			  foreach(HandCard card in hand) {
				    if (card.IsMarkedDiscard) {
					      discardList.Add(card.CardId);
				    }
			  }

			  return discardList;
		}

		public Vector3 GetHandCardPosition(int index, int? overrideHandCount = null) {
			  if (handBehaviour != null) {
				    return handBehaviour.GetHandCardPosition(index, overrideHandCount);
			  } else {
				    return Vector3.zero;
			  }
		}

		public bool IsAboveHand(int cardId) {
			  if (handBehaviour != null) {
				    return handBehaviour.IsAboveHand(cardId);
			  } else {
				    return false;
			  }
		}

		public HandCard GetCard(int cardId) {
			  if (hand != null) {
				    return hand.GetHandCard(cardId);
			  }

			  return null;
		}

		public HandCardBehaviour GetHandCardBehaviour(int cardId) {
			  if (handBehaviour != null) {
				    return handBehaviour.GetCard(cardId);
			  }

			  return null;
		}

		public GameObject GetCardObject(int cardId) {
			  if (handBehaviour != null) {
				    return handBehaviour.GetCardObject(cardId);
			  }

			  return null;
		}

    	public Vector2 GetReleasedPoint(int cardId) {
			  if (handBehaviour != null) {
				    return handBehaviour.GetReleasedPoint(cardId);
			  }

			  return Vector2.zero;
		}

		/// <summary>
		/// Scans the hand for the first card with this ID; an unknown ID or an uninitialized hand
		/// gives false.
		/// </summary>
		public bool IsAvailable(int cardId) {
			  if (hand == null) {
				    return false;
			  }

			  foreach(HandCard card in hand) {
				    if (card.CardId == cardId) {
					      return card.IsAvailable;
				    }
			  }

			  return false;
		}

		public bool IsInputLocked()
		{
			  return inputLock;
		}

		public bool IsHide() {
			  return handBehaviour.IsHide;
		}

		public void RecoverHandCardOnFailure(CardDesc card) {
			  if (handBehaviour == null) {
				    return;
			  }

			  // Recovers only when no view exists for the card. The dispatched message is picked
			  // up by this module's AddMyHandCardMessage handler, which re-adds the card data and
			  // places the view without animation.
			  GameObject cardGo = handBehaviour.GetCardObject(card.CardId);
			  if (cardGo == null) {
				  	AddMyHandCardMessage addCardMessage = new AddMyHandCardMessage();
					addCardMessage.CardToAdd = card;
					addCardMessage.Level = card.Level;
					addCardMessage.ShowAnimation = false;
					addCardMessage.Dispatch(null);
				}
		}

		public void UpdateDisable() {
			  if (hand == null) {
				    return;
			  }

			  foreach (var card in hand) {
				    var slot = duelModule.GetValidatedSlotList(PlayerNo, card.CardId).Count;
				    // An empty checkCardName means no script constraint, so both flags are false
				    // and only turn, slots and discard marks decide.
				    var isBlockedByScript = !StringExtMethod.IsNullOrEmpty(duelModule.Duel.checkCardName) && duelModule.Duel.checkCardName != card.Name;
				    var isForcedByScript = !StringExtMethod.IsNullOrEmpty(duelModule.Duel.checkCardName) && duelModule.Duel.checkCardName == card.Name;

				    // Checked in priority order. A forced card is playable even outside the
				    // player's turn; otherwise nothing is playable outside turn and phase; inside
				    // it, a card is unplayable if another card is forced, it has no valid slot, or
				    // it is marked for discard. With checkCardName "X" and IsMyTurnAndPhase false,
				    // card "X" is available and every other card is not.
				    if (isForcedByScript) {  // 스크립트로 강제사용 중인 카드 (다른 카드 사용 불가)
					      card.IsAvailable = true;
				    } else if (!IsMyTurnAndPhase) {
					      card.IsAvailable = false;
				    } else if (isBlockedByScript || slot == 0 || card.IsMarkedDiscard) {
					      card.IsAvailable = false;
				    } else {
					      card.IsAvailable = true;
				    }

				    // A message goes out for every card, changed or not, carrying the inputs
				    // behind the decision plus the behaviour's glow time and back-cycle state.
				    var msg = new UpdateDisable();
				    msg.IsForcedByScript = isForcedByScript;
				    msg.IsBlockedByScript = isBlockedByScript;
				    msg.IsMyTurnAndPhase = IsMyTurnAndPhase;
				    msg.ValidSlotCount = slot;
				    msg.CurrentGlowTime = handBehaviour.CurrentGlowTime;
				    msg.IsAtBackcycle = handBehaviour.IsAtBackCycle;
				    msg.Card = card;

				    msg.Dispatch(null);
			  }
		}

		public void UpdateSynergy() {
			  if (hand == null) {
				    return;
			  }

			  foreach (var card in hand) {
				    // Event cards and cards with no synergy team are skipped and receive no update
				    // message.
				    if (card.CardType == CardType.EventCard) {
					      continue;
				    }

				    var synergyData = SynergyDataRepository.GetSynergyTeam(card.Name);

				    if (synergyData == null) {
					      continue;
				    }

				    var ask = new AskPlayerSynergy() { Synergy = synergyData.CollectionTeam };
				    // The card has synergy only if the query was answered and reported true; this
				    // module's AskPlayerSynergy handler answers it from the player's state.
				    var hasSynergy = ask.Query(null) && ask.HasSynergy;

				    var msg = new UpdateSynergy();
				    msg.CardId = card.CardId;
				    msg.HasSynergy = hasSynergy;
				    msg.EmblemPath = synergyData.Emblem;
				    msg.Synergy = synergyData.CollectionTeam;
				    msg.IsMyTurnAndPhase = IsMyTurnAndPhase;

				    msg.Dispatch(null);
			  }
		}

		[Handler]
		void OnHandle(DrawMyCardMessage msg) {
			  if (hand == null || handBehaviour == null) {
				    return;
			  }

			  // Once an Infinity duel has ended, draws are not shown; the scheduler skips ahead
			  // one second instead.
			  if (duelModule.Duel.DuelType == DuelType.Infinity && duelModule.Duel.IsDuelEnd) {
                    Scheduler.Skip(1f);
                    return;
			  }

			  var card = hand.AddCard(msg.CardToDraw);
			  // After AddCard the new card is last, so hand.Count - 1 is its index: a 3-card hand
			  // becomes 4 and the card is drawn at index 3.
			  handBehaviour.DrawCard(
				    msg.CardToDraw, msg.LibraryCount, hand.Count - 1, card, DrawSound.Single);

			  UpdateDisable();
		}

		[Handler]
		void OnHandle(AddMyHandCardMessage msg) {
			  if (hand == null || handBehaviour == null) {
				    return;
			  }

			  var card = hand.AddCard(msg.CardToAdd);
			  handBehaviour.PutCard(msg.CardToAdd, card, msg.ShowAnimation);

			  // Re-evaluated after each insert so the new card gets a playability state right
			  // away.
			  UpdateDisable();
		}

		[Handler]
		void OnHandle(InputLock msg)
		{
			  inputLock = msg.Value;
		}

		[Handler]
		void OnHandle(BlockAnotherAction msg) {
			  UpdateDisable();
		}

		[Handler]
		void OnHandle(RecruitCharacterMessage msg) {
			  // Recruiting a character, removing one or changing its controller can change the
			  // player's synergy, so each of these refreshes it.
			  UpdateSynergy();
		}

		[Handler]
		void OnHandle(RemoveCharacterMessage msg) {
			  UpdateSynergy();
		}

		[Handler]
		void OnHandle(SetCharacterControllerMessage msg) {
			  UpdateSynergy();
		}

		[Handler]
		bool OnQuery(AskFlag query) {
			  query.HasFlag = HasFlag(query.DuelFlag);
			  return true;
		}

		[Handler]
		bool OnQuery(AskPlayerFlag query) {
			  query.HasFlag = HasFlag(query.PlayerFlag);
			  return true;
		}

		[Handler]
		bool OnQuery(AskPlayerSynergy query) {
			  query.HasSynergy = HasSynergy(query.Synergy);
			  return true;
		}

		[Handler]
		bool OnQuery(ReplaceCardQuery query) {
			  PlayerNo player = PlayerNo;
			  // Asks to replace only this card. The action is queued only when duelModule
			  // validates it, and the return value tells the sender whether it was accepted.
			  var replaceCard = new ReplaceCard(player, new List<int>() { query.CardId });

			  if (duelModule.IsValidAction(replaceCard)) {
				    duelModule.AddDuelAction(replaceCard);
				    return true;
			  }

			  return false;
		}

		[Handler]
		void OnHandle(ShowCenterCardFromLibraryMessage msg) {
			  if (handBehaviour == null) {
				    return;
			  }
			  // Messages for both players arrive here; only those for this module's PlayerNo are
			  // shown.
			  if(msg.Player == PlayerNo)
			  {
				    handBehaviour.ShowCenterCardFromLibrary(msg.CardToShow, msg.OnInitialize, msg.OnComplete, msg.IsRemove, msg.RemoveDelay);
			  }
		}

		[Handler]
		void OnHandle(UseCard msg) {
			  if (hand == null) {
				    return;
			  }

			  // Only the hand data changes here; no view call is made.
			  hand.RemoveCard(msg.CardID);
		}

		[Handler]
		void OnHandle(RemoveCard msg) {
			  // A discard makes the player's leader speak a card-switch line for 2.5 seconds
			  // before the card leaves the hand data.
			  if (msg.IsDiscard) {
          	  LeaderNormalSpeech ls = new LeaderNormalSpeech();
          	  ls.SpeechType = SpeechType.CardSwitch;
          	  ls.Duration = 2.5f;
          	  ls.BubbleType = SpeechBubbleType.Talk;
          	  ls.SpeechTarget = SpeechTarget.My;
          	  ls.LeaderName = battlefield.MyLeader.Name;

          	  ls.Dispatch(null);
        }
				hand.RemoveCard(msg.CardID);
		}

		[Handler("CardSprite")]
		void OnHandle(MVUIInputModule.MVUIClick msg) {
			  // Taps are dropped while input is locked, while the card is being dragged, when it
			  // is missing from the hand data or marked for discard, and for flipped cards in
			  // observer mode.
			  if (inputLock) {
				    return;
			  }

			  HandCardBehaviour card = msg.GameObject.GetComponentInParent<HandCardBehaviour>();

			  if (card == null || card.IsDragging()) {
				    return;
			  }

			  HandCard cardData = GetCard(card.CardId);

			  if (cardData == null || cardData.IsMarkedDiscard) {
				    return;
			  }

			  if (IsObserveMode && card.isFlipped) {
				    return;
			  }

			  if (permissionStatus.IsPermitted(HandModulePermissionType.DetailCardPopup)) {
				    // The second argument is true only when the card has a valid slot, it is the
				    // player's turn and phase, and no one is observing. The replace argument also
				    // requires the card to allow replacement and neither DisableCardReplace nor
				    // CantNotDiscard to be set.
				    detailCardModule.Open(
					      cardData.GetCardDesc(),
					      cardData.GetValidSlotCount(duelModule) > 0 && IsMyTurnAndPhase && !IsObserveMode,
					      false,
					      !IsObserveMode,
					      cardData.IsAbleToReplace && !HasFlag(DuelFlag.DisableCardReplace) && !IsObserveMode && !HasFlag(PlayerFlag.CantNotDiscard),
					      msg.GameObject.transform.position);

				    card.SetDetail();
			  }
		}

		[Handler("DetailCard")]
		private void DetailClick(MVUIInputModule.MVUIClick msg) {
			  // Opens the character info popup for the card in the detail view, unless its data is
			  // flagged CardTestArenaUnderConstruction, in which case the click does nothing, not
			  // even the sound.
			  string cardName = detailCardModule.GetCardName();
			  var cardData = CardDataRepository.GetCardData(cardName);

			  if(cardData.CardTestArenaUnderConstruction) {
				    return;
			  }

			  ModalModule.OpenAboutCharacter openAboutCharacter = new ModalModule.OpenAboutCharacter();
			  openAboutCharacter.CardName = cardName;
			  openAboutCharacter.IsRelativeCardPopup = true;
			  openAboutCharacter.Dispatch(null);

			  SoundModule.PlayUISound(UISound.Click, this);

			  return;
		}

		[Handler]
		void OnHandlePresentation(ShowCenterCardFromHandMessage msg) {
			  if(msg.Player == PlayerNo)
			  {
				    handBehaviour.ShowCenterCardFromHand(msg.CardToShow);
			  }
		}

		[Handler]
		void OnHandler(MyPlayerHandModuleSetPermissionMessage msg) {
			  // Every listed popup type is permitted or forbidden according to the one Permission
			  // value.
			  foreach (var popupType in msg.PopupTypes) {
				    if (msg.Permission) {
					      permissionStatus.Permit(popupType);
				    } else {
					      permissionStatus.Forbid(popupType);
				    }
			  }
		}

		/// <summary>
		/// Duel-wide flags come from the duel itself; player flags and synergy come from the player
		/// matching this module's PlayerNo.
		/// </summary>
		bool HasFlag(DuelFlag flag) {
			  return duelModule.Duel.HasFlag(flag);
		}

		bool HasFlag(PlayerFlag flag) {
			  return duelModule.Duel.GetPlayer(PlayerNo).HasFlag(flag);
		}

		bool HasSynergy(string synergy) {
			  return duelModule.Duel.GetPlayer(PlayerNo).HasSynergy(synergy);
		}
	}
}
