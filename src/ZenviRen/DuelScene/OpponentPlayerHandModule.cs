/*
 * Animates the opponent's hand in the duel scene by turning presentation messages into card
 * objects under the hand transform and DOTween sequences registered with Holder. Draws and
 * discards run as staggered coroutines that fly a card back between the opponent library and the
 * hand. When the hand is visualized, real card views are then added to cardDictionary by card id,
 * and the whole hand is re-laid out through CalculatePosition. Dragging scales the cards into or
 * out of focus, and a ten-second timer undoes focus. Center-card reveals move a detail card along
 * a camera-relative cubic Bézier path, re-sorting it against the opponent HUD canvas. OnRegistered
 * must cache the hand transform and Initialize must set playerNo and isVisualized before the
 * handlers produce correct results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel.Duel;
using Vector3 = UnityEngine.Vector3;

namespace ZenviRen.DuelScene
{
    public partial class OpponentPlayerHandModule : Module
    {
        /// <summary>
        /// Event name shared by the two input handlers below and by the HandCardAssistant that
        /// CreateHandCardView attaches to every card's HitBox, so drags and clicks on hand cards
        /// reach this module.
        /// </summary>
        private const string ENEMY_REPLACED_CARD = "EnemyReplacedCard";

        //Scene Object
        [SceneObject("Root/Front Layers")] private Transform frontLayers;
        /// <summary>
        /// Container that ShowCenterCard moves a revealed detail card into, taking it out of the
        /// hand's child list and its layout.
        /// </summary>
        [SceneObject("Root/Front Layers/OpponentDetailCardShow")] private RectTransform opponentDetailCardShow;
        /// <summary>
        /// Opens the card detail popup when a face-up hand card is clicked.
        /// </summary>
        [Injection] private DetailCardModule detailCardModule;
        private CardView detailcardPrefab;
        /// <summary>
        /// Loads the detail card prefab into the backing field on first access and returns the
        /// cached instance afterwards.
        /// </summary>
        private CardView DetailcardPrefab
        {
            get
            {
                return BundleResources.LoadIfNull(ref detailcardPrefab, "Prefabs/UI/Card/CARD_Detail");
            }
        }
        /// <summary>
        /// Its worldCamera is the camera ScreenPointToLocalPoint uses for the screen-to-local
        /// conversion.
        /// </summary>
        [SceneObject("Root/Back Layers")] private Canvas backLayersCanvas;
        /// <summary>
        /// Both this field and the next are bound to the same scene path: one as the hand
        /// component, the other as its RectTransform.
        /// </summary>
        [SceneObject("OpponentPlayerHandLayer/OpponentPlayerHand")] private SELRINOR.UI.OpponentPlayerHand opponentPlayerHand;
        [SceneObject("OpponentPlayerHandLayer/OpponentPlayerHand")] private RectTransform opponentPlayerHandRect;
        /// <summary>
        /// Reference point for the reveal Bézier paths and origin of the corner rays in
        /// CheckContainsAndCallback.
        /// </summary>
        [SceneObject("GameCamera")] private Camera gameCamera;

        /// <summary>
        /// Stamped on outgoing UpdateLibraryMessage and HandCardElement data, and compared with
        /// msg.Player so center-card messages for the other side are ignored.
        /// </summary>
        private PlayerNo playerNo;
        /// <summary>
        /// The hand's transform, cached in OnRegistered. Its children are the hand cards, and their
        /// sibling indices drive the layout.
        /// </summary>
        private Transform transform;

        /// <summary>
        /// When the bound field is null, falls back to a lookup by scene path and logs an error if
        /// that also fails; callers can still receive null.
        /// </summary>
        private SELRINOR.UI.OpponentPlayerHand OpponentPlayerHand
        {
            get
            {
                if (opponentPlayerHand == null)
                {
                    opponentPlayerHand = GameObjectEx.Find<SELRINOR.UI.OpponentPlayerHand>(
                        "OpponentPlayerHandLayer/OpponentPlayerHand");

                    if (opponentPlayerHand == null)
                    {
                        Trace.Error("적 핸드가 없습니다");
                    }
                }

                return opponentPlayerHand;
            }
        }

        /// <summary>
        /// False while no ObserverDuelModule has been found, which includes any time before
        /// Initialize runs.
        /// </summary>
        private bool isObserveModeShowHand => observerDuelModule != null && observerDuelModule.IsObserveModeShowHand;

        /// <summary>
        /// Set by drags and cleared by drags or the ten-second countdown. AddCard reads it so new
        /// cards match the current focus scale.
        /// </summary>
        private bool isFocused;
        /// <summary>
        /// Guards hide and show so repeated messages never stack the 500-unit relative moves.
        /// </summary>
        private bool isHide;
        /// <summary>
        /// When false, draws play only the card-back flights, no card views are created, and
        /// GetCardObject returns the shared pivot.
        /// </summary>
        private bool isVisualized;

        /// <summary>
        /// Card-back prefab used for the flying draw/discard card and as the size reference for
        /// revealed cards.
        /// </summary>
        private GameObject CardSpritePrefab => BundleResources.LoadIfNull
            (ref cardSpritePrefab, "Prefabs/UI/Card/CARD_Hand_Back");

        /// <summary>
        /// Per-popup-type switches changed by OpponentPlayerHandModuleSetPermissionMessage and
        /// checked before a detail popup opens.
        /// </summary>
        private HandModulePermissionStatus permissionStatus;

        public OpponentPlayerHandModule() : base()
        {
            // Created here so RemoveCard and the lookups work even before any card is added.
            cardDictionary  = new Dictionary<int, GameObject>();
            permissionStatus = new HandModulePermissionStatus();
        }

        public override void OnRegistered()
        {
            // Every later layout, tween and child scan goes through this cached transform.
            transform = OpponentPlayerHand.transform;
            transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

            // Ensures the hand has a raycaster so its UI hit boxes can receive pointer input.
            transform.GetOrAddComponent<UnityEngine.UI.GraphicRaycaster>();
        }

        private ObserverDuelModule observerDuelModule;
        /// <summary>
        /// The observer module must be assigned before isVisualized is computed, because
        /// isObserveModeShowHand reads it.
        /// </summary>
        public void Initialize(PlayerNo pno, bool isPvp)
        {
            playerNo = pno;
            observerDuelModule = GameSystem.FindModule<ObserverDuelModule>();
            isVisualized = isPvp || isObserveModeShowHand;
        }

        /// <summary>
        /// Visualized hands return the per-card object, or null for an unknown id. Otherwise every
        /// id maps to the same pivot object.
        /// </summary>
        public GameObject GetCardObject(int cardId)
        {
            if (isVisualized)
            {
                return !cardDictionary.ContainsKey(cardId) ? null : cardDictionary[cardId];
            }

            return opponentPlayerHandPivot;
        }

        #region EventTriggered

        /// <summary>
        /// A downward drag past DragLimit focuses the hand and an upward drag past it unfocuses.
        /// For example, with DragLimit 20, Delta.y -25 focuses and a later +25 unfocuses. With a
        /// positive limit, one message can trigger at most one of the two branches.
        /// </summary>
        [Handler(ENEMY_REPLACED_CARD)]
        private void OnHandle(MVUIInputModule.MVUIDrag msg)
        {
            if (!isFocused && msg.Delta.y < -OpponentPlayerHand.DragLimit)
            {
                isFocused = true;
                MakeFocusTween();
            }

            if (isFocused && msg.Delta.y > OpponentPlayerHand.DragLimit)
            {
                isFocused = false;
                MakeFocusOutTween();
            }
        }

        /// <summary>
        /// Opens the detail popup for a clicked card. It does nothing if the popup type is
        /// forbidden or the card shows its back. msg.GameObject is the HitBox, and its parent
        /// carries the CardView and HandCardElement.
        /// </summary>
        [Handler(ENEMY_REPLACED_CARD)]
        private void HandCardPushed(MVUIInputModule.MVUIClick msg)
        {
            if (!permissionStatus.IsPermitted(HandModulePermissionType.DetailCardPopup))
            {
                return;
            }

            if (msg.GameObject.transform.parent.GetComponent<CardView>().IsBackSide)
            {
                return;
            }

            var handNode = msg.GameObject.transform;
            var parent = handNode.parent;
            var desc = parent.GetComponent<SELRINOR.UI.HandCardElement>().CardDesc;
            detailCardModule.Open(desc, false, false, false, false);
        }

        #region PresentationHandle

        /// <summary>
        /// Removes each discarded card that is known by id, then, if the cards go back to the
        /// library, plays one reverse flight per card. Cards missing from the dictionary, as in a
        /// non-visualized hand, still get a flight.
        /// </summary>
        [Handler]
        private void OnHandlePresentation(DiscardOpponentCardMessage msg)
        {
            foreach (var cardDesc in msg.CardsToDiscard)
            {
                RemoveCard(cardDesc.CardId);
            }

            if (msg.MoveToLibrary == false) return;

            // This value is both the stagger step and the flight length, so each flight starts as
            // the previous one ends. For example, 4 cards at 0.3 s start at 0, 0.3, 0.6 and 0.9 s.
            var secondDuration = PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            var handCount = msg.CardsToDiscard.Count;
            // The start sound plays only on the first flight, and only when more than three cards
            // move. Three or fewer play silently.
            var drawSound = handCount > 3 ? DrawSound.Start : DrawSound.None;

            for (var i = 0; i < handCount; i++)
            {
                var sound = i == 0 ? drawSound : DrawSound.None;
                // inverse is true so the card starts in the hand and shrinks into the library top.
                // The library count shown is set to 0.
                Chore.Execute(MoveLibraryToHand(i * secondDuration, 0, sound, true));
            }
        }

        /// <summary>
        /// Drops cards that already have a HandCardElement under the hand, so a repeated draw
        /// message cannot duplicate a card, then draws the rest.
        /// </summary>
        [Handler]
        private void OnHandlePresentation(DrawOpponentCardMessage msg)
        {
            var list = new List<CardDesc>();
            foreach (var cardDesc in msg.Cards)
            {
                if(FindHandCardElementByCardID(cardDesc.CardId) == null)
                {
                    list.Add(cardDesc);
                }
            }

            DrawCard(list, msg.LibraryCount);
        }
        [Handler]
        private void OnHandlePresentation(AddOpponentHandCardMessage msg)
        {
        }

        /// <summary>
        /// The reveal starts from the card's current hand slot. GetCardSiblingIndex gives 0 when
        /// the card is unknown.
        /// </summary>
        [Handler]
        private void OnHandlePresentation(ShowCenterCardFromHandMessage msg)
        {
            if (msg.Player != playerNo)
            {
                return; // 상대 패에서 카드 나오는 처리 안함.
            }

            var handIndex = GetCardSiblingIndex(msg.CardToShow);
            ShowCenterCard(handIndex, msg.CardToShow, msg.AIPenaltyAddStatRatioAIPenalty, msg.IsReUsable, msg.Option);
        }

        /// <summary>
        /// Uses the same player filter as the hand reveal, then delegates to
        /// ShowCenterCardFromLibrary.
        /// </summary>
        [Handler]
        private void OnHandle(ShowCenterCardFromLibraryMessage msg)
        {
            if (msg.Player != playerNo)
            {
                return; // 상대 패에서 카드 나오는 처리 안함.
            }

            ShowCenterCardFromLibrary(msg.CardToShow, msg.OnInitialize, msg.OnComplete, msg.IsRemove, msg.RemoveDelay);
        }

        /// <summary>
        /// Payload-free message that slides the hand away.
        /// </summary>
        public class HideHandMessage : PresentationMessageBase { }
        /// <summary>
        /// Moves the hand up by 500 local units relative to where it is now, with an OutBack
        /// overshoot. ShowHandMessage moves it back by the same amount.
        /// </summary>
        [Handler]
        private void OnHandle(HideHandMessage msg)
        {
            if (isHide == true) return;

            isHide = true;

            var moveAnchorY = transform.DOLocalMoveY(500, Data.PresentationTimingConstants.HudAppearDuration).SetRelative()
                .SetEase(Ease.OutBack);

            Holder.Add(moveAnchorY);
        }

        public class ShowHandMessage : PresentationMessageBase { }
        /// <summary>
        /// Mirror of the hide handler. It only runs after a hide, so the two moves always cancel.
        /// </summary>
        [Handler]
        private void OnHandle(ShowHandMessage msg)
        {
            if (isHide == false) return;

            isHide = false;

            var moveAnchorY = transform.DOLocalMoveY(-500, Data.PresentationTimingConstants.HudAppearDuration).SetRelative()
                .SetEase(Ease.OutBack);
            
            Holder.Add(moveAnchorY);
        }

        /// <summary>
        /// Applies the same permit or forbid decision to every popup type listed in the message.
        /// </summary>
        [Handler] 
        private void OnHandler(OpponentPlayerHandModuleSetPermissionMessage msg)
        {
            foreach (var popupType in msg.PopupTypes)
            {
                if (msg.Permission)
                {
                    permissionStatus.Permit(popupType);
                }
                else
                {
                    permissionStatus.Forbid(popupType);
                }
            }
        }

        #endregion

        #endregion

        #region Action&Animation

        // 라이브러리에서 상대 핸드로 들어오는 카드 처리를 위한 코루틴.
        private IEnumerator MoveLibraryToHand(float delay, int libraryCount, DrawSound sound, bool inverse = false)
        {
            // Waiting first lets callers stagger several flights by passing growing delays.
            yield return WaitFor.Seconds(delay);

            var battleFieldModule = GameSystem.FindModule<BattlefieldModule>();

            // Without a battlefield module, nothing is created and no library update is sent.
            if (battleFieldModule == null)
                yield break;

            var opponentLibrary = battleFieldModule.OpponentLibrary;
            var libraryTransform = opponentLibrary.GetTopTransform();

            // The library counter is updated when the flight starts. DrawCard passes a decreasing
            // count for each card and discards pass 0.
            var mesg = new UpdateLibraryMessage();
            mesg.Count = libraryCount;
            mesg.Player = playerNo;
            mesg.Dispatch();

            //DefaultPosition Pivot
            var instance = GameObject.Instantiate(CardSpritePrefab, transform);
            instance.layer = 0;

            // The pose is first computed in hand space: slot 0 raised by 200. The new instance
            // already counts in childCount here.
            instance.transform.localPosition = CalculatePosition(0) + new Vector3(0, 200, 0);

            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = OpponentPlayerHand.CardScale * Vector3.one;

            // SetParent keeps the world pose, so the hand-space pose is re-expressed relative to
            // the library.
            instance.transform.SetParent(opponentLibrary.transform);

            // Placed just after the library's top card so it draws over the stack.
            instance.transform.SetSiblingIndex(libraryTransform.GetSiblingIndex() + 1);

            Vector3 endPosition;
            Quaternion endRotation;
            Vector3 endScale;
            // Inverse flights end at the library top at 1% of its scale. Normal draws swap the
            // poses, starting at the library top and flying to the hand pose captured just before
            // the swap.
            if (inverse == true)
            {
                endPosition = libraryTransform.localPosition;
                endRotation = libraryTransform.localRotation;
                endScale = libraryTransform.localScale * 0.01f;
            }
            else
            {
                endPosition = instance.transform.localPosition;
                endRotation = instance.transform.localRotation;
                endScale = instance.transform.localScale;
                instance.transform.localPosition = libraryTransform.localPosition;
                instance.transform.localRotation = libraryTransform.localRotation;
                instance.transform.localScale = libraryTransform.localScale * 0.01f;
            }

            DuelSceneMainModule mainModule = GameSystem.FindModule<DuelSceneMainModule>();
            Canvas hudCanvas = mainModule.OpponentPlayerHUD.GetComponentInParent<Canvas>();
            // Once any corner ray hits the HUD rect, the card gets its own canvas sorted one below
            // the HUD so it passes behind the HUD. The null check covers a card already destroyed
            // when its flight ended.
            Chore.Execute(CheckContainsAndCallback(true, instance.GetComponent<RectTransform>(),
                mainModule.OpponentPlayerHUD.GetComponent<RectTransform>(), () =>
                {
                    if (instance != null)
                    {
                        Canvas cavasDuringMove = instance.GetOrAddComponent<Canvas>();
                        cavasDuringMove.overrideSorting = true;
                        cavasDuringMove.sortingOrder = hudCanvas.sortingOrder - 1;
                    }
                }));
            var secondDuration = PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            var ease = PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardEase;

            // Move and scale take the full duration and rotation takes half. All three are joined,
            // so they start together. The flying card is only a visual and is destroyed when the
            // sequence completes.
            var sequence = DOTween.Sequence();
            {
                var moveLoc = instance.transform.DOLocalMove(endPosition, secondDuration).SetEase(ease);
                sequence.Join(moveLoc);
            }
            {
                var rotLoc = instance.transform.DOLocalRotate(endRotation.eulerAngles, secondDuration / 2).SetEase(ease);
                sequence.Join(rotLoc);
            }
            {
                var scale = instance.transform.DOScale(endScale, secondDuration).SetEase(ease);
                sequence.Join(scale);
            }
            sequence.OnComplete(() =>
            {
                GameObject.Destroy(instance);
            });

            Holder.Add(sequence);

            // The enemy draw sound is skipped when the duel disables draw sounds or the hand is
            // not visualized.
            if(mainModule.Duel.HasFlag(EvtaRel.Duel.DuelFlag.DisableDrawSound) == false)
            {
                if(isVisualized) SoundModule.PlaySoundGroup("Bf_Card_Enemy_Draw");
            }
        }

        /// <summary>
        /// Child i moves to slot childCount - i - 1, so the order is reversed. With 3 children,
        /// child 0 goes to slot 2 and child 2 to slot 0. Callers do not keep the returned sequence;
        /// the tweens start on their own.
        /// </summary>
        private Sequence MakePositionTween()
        {
            float secondDuration = PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            var ease = PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardEase;

            var sequence = DOTween.Sequence();
            for (var i = 0; i < transform.childCount; i++)
            {
                var handCardTransform = transform.GetChild(i);
                var position = CalculatePosition(transform.childCount - i - 1);

                var moveLoc = handCardTransform.DOLocalMove(position, secondDuration).SetEase(ease);

                sequence.Join(moveLoc);
            }

            return sequence;
        }

        /// <summary>
        /// Scales every hand card from HandScale up to HandScale × FocusRatio over FocusDuration.
        /// When the tween finishes, a fresh ten-second countdown starts that will unfocus the hand.
        /// </summary>
        private Sequence MakeFocusTween()
        {
            var sequence = DOTween.Sequence();

            for (var i = 0; i < transform.childCount; i++)
            {
                var handCardTransform = transform.GetChild(i);
                var isBackside = handCardTransform.GetComponent<CardView>().IsBackSide;

                var doScale = DOTweenEx.
                    ToFloat(1.0f, OpponentPlayerHand.FocusRatio, OpponentPlayerHand.FocusDuration,
                    (t) =>
                    {
                        var baseScale = OpponentPlayerHand.HandScale;
                        handCardTransform.localScale = new Vector3(baseScale * t, baseScale * t, baseScale * t);
                    }).SetEase(OpponentPlayerHand.FocusEase);

                sequence.Join(doScale);
            }
            // Any earlier countdown is cancelled first, so at most one countdown is pending.
            sequence.OnComplete(() =>
            {
                if (countChore != null)
                {
                    countChore.SafeCancel();
                    countChore = null;
                }

                countChore = Chore.Execute(CountTenSecond);
            });

            return sequence;
        }

        /// <summary>
        /// The single pending ten-second countdown started by the focus tween.
        /// </summary>
        private Chore countChore;

        /// <summary>
        /// Unfocuses only if the hand is still focused after ten seconds. A manual unfocus in the
        /// meantime makes this a no-op.
        /// </summary>
        private IEnumerator CountTenSecond()
        {
            yield return WaitFor.Seconds(10.0f);
            if (isFocused)
            {
                isFocused = false;
                MakeFocusOutTween();
            }
        }

        /// <summary>
        /// Returns null when the hand is missing. Otherwise it mirrors the focus tween, scaling
        /// from FocusRatio back to 1 around HandScale.
        /// </summary>
        private Sequence MakeFocusOutTween()
        {
            if (transform == null || OpponentPlayerHand == null)
            {
                return null;
            }

            var sequence = DOTween.Sequence();

            for (var i = 0; i < transform.childCount; i++)
            {
                var handCardTransform = transform.GetChild(i);
                var isBackside = handCardTransform.GetComponent<CardView>().IsBackSide;

                var doScale = DOTweenEx.
                    ToFloat(OpponentPlayerHand.FocusRatio, 1.0f, OpponentPlayerHand.FocusDuration,
                    (t) =>
                    {
                        var baseScale = OpponentPlayerHand.HandScale;
                        handCardTransform.localScale = new Vector3(baseScale * t, baseScale * t, baseScale * t);
                    }).SetEase(OpponentPlayerHand.FocusEase);

                sequence.Join(doScale);
            }

            return sequence;
        }

        /// <summary>
        /// Converts a screen point into the hand rect's local space using the back-layers canvas
        /// camera.
        /// </summary>
        private Vector2 ScreenPointToLocalPoint(Vector2 currentPosition)
        {
            Vector2 localPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                opponentPlayerHandRect, currentPosition, backLayersCanvas.worldCamera, out localPosition);
            return localPosition;
        }

        #region CardControlRegion

        /// <summary>
        /// A card shows its back unless it is visible or the observer mode shows hands. Face-up
        /// cards become the last sibling and hidden ones the first, so face-up cards gather at one
        /// end. The position uses the sibling index, and the scale includes FocusRatio while
        /// focused.
        /// </summary>
        private void AddCard(CardDesc cardDesc)
        {
            var backside = !(cardDesc.IsVisible || isObserveModeShowHand);
            var instance = CreateHandCardView(cardDesc, cardDesc.Level, transform);

            if (backside == false)
            {
                instance.transform.SetAsLastSibling();
            }
            else
            {
                instance.transform.SetAsFirstSibling();
            }
            var currentIndex = instance.transform.GetSiblingIndex();
            
            instance.transform.localPosition = CalculatePosition(currentIndex);
            instance.transform.localScale = new Vector3(OpponentPlayerHand.HandScale, OpponentPlayerHand.HandScale, OpponentPlayerHand.HandScale) * (isFocused? OpponentPlayerHand.FocusRatio : 1.0f);
            instance.transform.Rotate(0, backside ? 180 : 0, 0);
            // Observer mode also flips the card 180° about Z. Cards that are visible to both sides
            // get the watch marker.
            if (isObserveModeShowHand)
            {
                instance.transform.Rotate(0, 0, 180);
                if (cardDesc.IsVisible)
                {
                    instance.VisibleWatchMarker = true;
                }
            }
            // Because HitBox is a child, a further local 180° Y turn cancels the card's flip in
            // world space.
            var hitbox = instance.transform.FindChildByName("HitBox");
            if (hitbox != null)
            {
                hitbox.Rotate(0, backside ? 180 : 0, 0);
                //만일 관전모드로 메시지 처리를 진행하고도 backside 로 남으려는 순간이 있다면, 하이라이트 위치가 틀어짐.
            }
            instance.IsBackSide = backside;
            // Assigning through the indexer replaces any earlier object stored for the same card
            // id.
            cardDictionary[cardDesc.CardId] = instance.gameObject;
        }

        /// <summary>
        /// Unknown ids are ignored. The card is detached before Destroy because Destroy runs at the
        /// end of the frame. Detaching first makes childCount already exclude the card when
        /// MakePositionTween lays out the rest.
        /// </summary>
        private void RemoveCard(int cardId)
        {
            if (!cardDictionary.ContainsKey(cardId))
            {
                return;
            }

            var instance = cardDictionary[cardId];
            cardDictionary.Remove(cardId);
            instance.transform.SetParent(null);
            GameObject.Destroy(instance.gameObject);
            MakePositionTween();
        }

        /// <summary>
        /// Starts one library-to-hand flight per card, spaced by the gap. The library count shown
        /// for card i is libraryCount + numCards - i - 1. For example, libraryCount 10 with 3 cards
        /// shows 12, 11 and 10, ending at the real count.
        /// </summary>
        private void DrawCard(List<CardDesc> cards, int libraryCount)
        {
            var numCards = cards.Count;
            var preparePeriod = PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardGap;
            var largestPossibleIndex = libraryCount + numCards;
            for (int i = 0; i < numCards; ++i)
            {
                DrawSound sound;
                // With more than three cards, the first flight plays the start sound and the
                // others play random sounds. Smaller draws play the single sound for each card.
                if (numCards > 3)
                    sound = i == 0 ? DrawSound.Start : DrawSound.Random;
                else
                    sound = DrawSound.Single;
                Chore.Execute(MoveLibraryToHand(preparePeriod * i, largestPossibleIndex - i - 1, sound));
            }

            // Runs after all flights, at gap × numCards + 0.1 s; for example, gap 0.2 with 3 cards
            // gives 0.7 s. It adds the real cards only in visualized hands, then re-lays out. An
            // empty list only re-lays out after 0.1 s.
            IxmeZa.DOVirtualEx.DelayedCallFix(preparePeriod * numCards + 0.1f, () =>
            {
                if(isVisualized){
                    foreach (var card in cards)
                    {
                        AddCard(card);
                    }
                }

                MakePositionTween();
            },false);
        }

        /// <summary>
        /// Builds a hand card under parent. It routes HitBox input to ENEMY_REPLACED_CARD and
        /// attaches the HandCardElement that HandCardPushed and FindHandCardElementByCardID read.
        /// </summary>
        private CardView CreateHandCardView(CardDesc cardDesc, int level, Transform parent)
        {
            var cardData = Data.DB.CardDataRepository.GetCardData(cardDesc.Name);
            var instance = GameObject.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Hand_RT"), parent).GetComponent<CardView>();
            instance.SetActive(true);
            instance.transform.localPosition = Vector3.zero;
            
            instance.gameObject.GetOrAddComponent<CanvasGroup>();
            var hitObj = instance.transform.FindChildByName("HitBox").gameObject;
            hitObj.GetOrAddComponent<HandCardAssistant>().SetEventName(ENEMY_REPLACED_CARD);

            instance.Set(cardData, level);

            var handCardElement = instance.gameObject.AddComponent<SELRINOR.UI.HandCardElement>();
            handCardElement.Initialize(cardDesc, playerNo);

            return instance;
        }

        /// <summary>
        /// Returns 0 for cards not in the dictionary, which places the reveal at the first slot.
        /// </summary>
        private int GetCardSiblingIndex(CardDesc cardDesc)
        {
            var siblingIndex = 0;
            if (cardDictionary.ContainsKey(cardDesc.CardId))
            {
                var cardObj = cardDictionary[cardDesc.CardId];
                siblingIndex = cardObj.transform.GetSiblingIndex();
            }

            return siblingIndex;
        }

        /// <summary>
        /// Reveals a played card. A detail card starts at the hand slot, flipped, and travels
        /// toward the camera while turning face up. Then, by card type, it is destroyed, reused, or
        /// simply held before fading out. Each branch destroys the card when its sequence
        /// completes.
        /// </summary>
        private void ShowCenterCard(int handIndex, CardDesc cardDesc, int aIPenaltyAddStatRatioAIPenalty, bool isReusable = false, RecruitOption option=null)
        {
            var instance = GameSystem.FindModule<DuelSceneMainModule>();

            var cardSpriteRect = CardSpritePrefab.GetComponent<RectTransform>();
            var cardScale = OpponentPlayerHand.CardScale;
            // Target on-screen height. For example, a card-back height of 300 with CardScale 0.5
            // gives 150. The later scale 150 / detail height makes the detail card start exactly
            // as tall as a hand card.
            var finalCardSize = cardScale * cardSpriteRect.sizeDelta.y;

            // Instantiate
            var cardData = Data.DB.CardDataRepository.GetCardData(cardDesc);
            var cardView = GameObject.Instantiate( DetailcardPrefab , transform );
            cardView.gameObject.layer = 0;
            cardView.Set(cardData, cardDesc.Level, aIPenaltyAddStatRatioAIPenalty);

            if (option != null)
            {
                // Override HP and attack values apply only when the detail view is the layout type
                // that supports them.
                if(cardView is CardViewDetailLayout) 
                {
                    ((CardViewDetailLayout)cardView).ChangeParameters(option.Hp, option.BaseAtk);
                }
            }

            var cardViewTransform = cardView.GetComponent<RectTransform>();
            cardViewTransform.localPosition = CalculatePosition(handIndex);

            // Initial transform setting
            cardViewTransform.localRotation = Quaternion.identity;
            cardViewTransform.Rotate(-180.0f, 0, 0);
            cardViewTransform.localScale = finalCardSize / cardViewTransform.sizeDelta.y * Vector3.one;

            // World size calculation before reparenting
            var cardHeight = cardViewTransform.GetWorldSize().y;

            // Attach to canvas
            cardViewTransform.SetParent(opponentDetailCardShow);

            // Removes the input assistant so the revealed card cannot be clicked.
            var assistant = cardView.transform.FindChildByPath<MVUIAssistant>("HitBox");
            GameObject.Destroy(assistant);

            var cam = gameCamera;
            var halfVerticalFOV = cam.fieldOfView * 0.5f;
            // At this distance, tan(halfFOV) = cardHeight / d, so the card covers half the visible
            // height. For example, with a 60° FOV and height 1, d ≈ 1.73.
            var distanceToPathEnd = cardHeight / Mathf.Tan(Mathf.Deg2Rad * halfVerticalFOV);

            var initialPosition = cardViewTransform.position;
            var initialUpVector = cardViewTransform.up;

            // Prepare control points
            var controlPoints = new Vector3[4];
            controlPoints[0] = cardViewTransform.position;

            float t = 0.0f;
            // Tweens t from 0 to 1. Each step recomputes the control points from the camera's
            // current transform, so the path follows a moving camera. P1 offsets the start along
            // the card's down axis to the camera's height. P2 lies on the camera's forward axis at
            // the start's depth. P3 sits in front of the camera, raised by an eighth of the card
            // height.
            var centerPositionTween = DOTween.To(() =>
            {
                return t;
            }, (float t_) => {

                t = t_;
                var cameraDirection = (cam.transform.position - initialPosition);
                var horizontalDistance = Vector3.Dot(cam.transform.forward, -cameraDirection);
                var verticalDistance = Vector3.Dot(cam.transform.position - initialPosition, cam.transform.up) / Vector3.Dot(-initialUpVector, cam.transform.up);

                controlPoints[1] = initialPosition - initialUpVector * verticalDistance;
                controlPoints[2] = cam.transform.position + cam.transform.forward * horizontalDistance;
                controlPoints[3] = cam.transform.position + cam.transform.forward * distanceToPathEnd + cam.transform.up * cardHeight / 8.0f; ;

                // Cubic Bézier weights: (1-t)³, 3(1-t)²t, 3(1-t)t² and t³. At t = 0.5 they are
                // 0.125, 0.375, 0.375 and 0.125.
                var oneMinusT1 = (1.0f - t);
                var oneMinusT2 = (1.0f - t) * (1.0f - t);
                var oneMinusT3 = (1.0f - t) * (1.0f - t) * (1.0f - t);
                var a = 3.0f * oneMinusT2 * t;
                var b = 3.0f * oneMinusT1 * t * t;
                var c = t * t * t;

                cardViewTransform.position = oneMinusT3 * controlPoints[0] + a * controlPoints[1] + b * controlPoints[2] + c * controlPoints[3];

            },1.0f, PresentationDataRepository.Data.PlayerHand.CenterPositionDuration).SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);

            // Adds +180° about local X to undo the initial -180° flip. InExpo makes most of the
            // turn happen near the end.
            var centerRotationTween = cardViewTransform.DOLocalRotate
                (new Vector3(180, 0, 0), PresentationDataRepository.Data.PlayerHand.CenterPositionDuration, RotateMode.LocalAxisAdd)
                .SetEase(Ease.InExpo);

            var hudCanvas = instance.OpponentPlayerHUD.GetComponentInParent<Canvas>();

            // The card starts sorted just below the HUD. The canvas is removed once no corner ray
            // hits the HUD rect, returning the card to its parent's sorting.
            Canvas cardViewCanvas = cardView.GetOrAddComponent<Canvas>();
            cardViewCanvas.overrideSorting = true;
            cardViewCanvas.sortingOrder = hudCanvas.sortingOrder - 1;
            Chore.Execute(CheckContainsAndCallback(false, cardViewTransform, instance.OpponentPlayerHUD.GetComponent<RectTransform>(),
                                        () => { GameObject.Destroy(cardViewCanvas); }));

            var sequence = DOTween.Sequence();

            sequence.Join(centerPositionTween);
            sequence.Join(centerRotationTween);
            var group = cardView.GetOrAddComponent<CanvasGroup>();
            // Non-reusable event cards crack, then fade. Reusable ones wait, play the reuse
            // effect, then fade. Other cards wait, then fade.
            if (cardData.cardType == CardType.EventCard)
            {
                if (!isReusable)
                {
                    sequence.AppendCallbackFix(() => { PlayCardDestroy(cardViewTransform); } );  // 현재 transform ( 카드 ) 을 사라지게 하는 연출
                    sequence.AppendIntervalFix(PresentationDataRepository.Data.Common.ShowCenterCardCrackDuration);
                    sequence.Append(group.DOFade(0.0f, PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration));

                    sequence.OnComplete(() => { GameObject.Destroy(cardView.gameObject); });
                }
                else
                {
                    sequence.AppendIntervalFix(PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration);
                    sequence.AppendCallbackFix(() => { PlayCardReusable(cardViewTransform); } );

                    sequence.Append(group.DOFade(0.0f, PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration));

                    sequence.OnComplete(() => { GameObject.Destroy(cardView.gameObject); });
                }
                
            }
            else
            {
                sequence.AppendIntervalFix(PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration);
                sequence.Append(group.DOFade(0.0f, PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration));

                sequence.OnComplete(() =>
                {
                    GameObject.Destroy(cardView.gameObject);
                });

            }



            Holder.Add(sequence);

            // The reveal sound plays once the sequence is registered.
            SoundModule.PlaySoundGroup("Bf_Stage_OppCardView");
        }

        // Co-routine for checking rect transform is contained
        private IEnumerator CheckContainsAndCallback(bool contains, RectTransform smaller, RectTransform larger, Action callback)
        {
            // Every frame, casts rays from the camera through smaller's four world corners against
            // larger; isOnTop is true if any ray hits. The loop stops silently once either rect is
            // destroyed.
            var smallerCorners = new Vector3[4];
            while (true)
            {
                yield return WaitFor.Update();

                if (smaller == null || larger == null) break;

                smaller.GetWorldCorners(smallerCorners);

                var isOnTop = false;
                foreach (var c in smallerCorners)
                {
                    var direction = (c - gameCamera.transform.position).normalized;
                    isOnTop |= larger.Raycast(new Ray(gameCamera.transform.position, direction));
                }

                // With contains true it waits until an overlap appears; with contains false it
                // waits until the overlap is gone. The callback then runs once.
                if (isOnTop ^ contains) { continue; }

                callback();
                break;
            }
        }

        /// <summary>
        /// Places slots along a line tilted by CardAngle, centred on CenterPosition. boardIndex =
        /// -(index - (n-1)/2), so with n = 5, index 0 maps to +2 and index 4 to -2, each step being
        /// CardGap. Even counts give half steps, such as 1.5 for index 0 of 4. n counts every
        /// current child, including temporary holders.
        /// </summary>
        private Vector3 CalculatePosition(int handIndex)
        {
            var up = new Vector3(1.0f, Mathf.Tan(OpponentPlayerHand.CardAngle * Mathf.Deg2Rad));
            up.Normalize();

            var boardIndex = -(handIndex - (transform.childCount - 1) / 2.0f);

            return OpponentPlayerHand.CenterPosition + OpponentPlayerHand.CardGap * up * boardIndex;
        }

        //Make a Sprite card based on imported
        public void ShowCenterCardFromLibrary(CardDesc cardDesc, Action<GameObject> onInit, Action onComplete, bool isRemove = false, float? removeDelay = null)
        {
            // card Data
            var cardData = Data.DB.CardDataRepository.GetCardData(cardDesc.Name);

            // Make Holder
            var holder = new GameObject("CardSprite: " + cardDesc.Name, typeof(RectTransform));
            // The holder stays hidden and only serves as a pose source. MakeDrawTween animates it,
            // and its update callback copies the pose onto the dummy, which is the object made
            // visible.
            holder.transform.SetParent(transform);
            holder.SetActive(false);

            // Make MovingCard;
            // It is used for move action
            var card   =  GameObject.Instantiate(BundleResources.Load<GameObject>( "Prefabs/UI/Card/CARD_Detail" ), holder.transform).GetComponent<CardView>();
            card.Set(cardData, cardDesc.Level);
            card.gameObject.SetActive(true);
            CardViewEx.EnableAutoFlip(card);

            var cardDetail = GameObject.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Detail"), holder.transform).GetComponent<CardView>();
            cardDetail.Set(cardData, cardDesc.Level);
            // The detail copy is scaled to match a hand card.
            cardDetail.transform.localScale = Vector3.one * Data.PresentationTimingConstants.FitDetailToHandScale;
            cardDetail.gameObject.SetActive(true);

            var effect = ZenviRen.CommonTools.EffectTool.PlayLoop("Prefabs/FX/Fx_Handcard", holder.transform, null);
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localRotation = Quaternion.identity;
            effect.transform.localScale = Vector3.one;
            // The loop effect is created but left inactive.
            effect.SetActive(false);
            // Dummy Card for the card while libararyCount is changed.
            // // Usage : The position of dummy might be changed while the time is ticking.
            // //         However, we already have information to put card at specific position.
            // //         Therefore, we made dummy card as max on first for position reference later.
            var dummyHolder = new GameObject("Dummy: " + cardDesc.Name, typeof(RectTransform));
            dummyHolder.transform.SetParent(OpponentPlayerHand.transform);
            dummyHolder.transform.SetAsFirstSibling();
            Canvas orderCanvas = dummyHolder.GetOrAddComponent<Canvas>();
            orderCanvas.sortingOrder = 50;
            orderCanvas.overrideSorting = true;

            var cardDummy = GameObject.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Detail"), dummyHolder.transform).GetComponent<CardView>();
            cardDummy.gameObject.SetActive(true);
            cardDummy.Set(cardData, cardDesc.Level);
            dummyHolder.SetActive(false);

            // The caller receives the dummy, the visible object, for its own setup.
            if (onInit != null)
                onInit(dummyHolder);


            // Input is turned off on the moving card and the dummy, so the flying reveal cannot be
            // clicked.
            var mvuiAssists = new List<MVUIAssistant>();
            mvuiAssists.Add(card.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            mvuiAssists.Add(cardDummy.transform.FindChildByPath<MVUIAssistant>("HitBox"));

            foreach(var mvuiAssist in mvuiAssists)
            {
                mvuiAssist.enabled = false;
            }

            // A library count of 0 is sent when this reveal starts.
            var sequence = MakeDrawTween(holder.transform, dummyHolder.transform, 0);

            var finalSequence = DOTween.Sequence();
            {
                finalSequence.Append(sequence);
                // The final pose holds for removeDelay, or 1 s when none is given.
                finalSequence.AppendIntervalFix(removeDelay ?? 1.0f);
                // Runs in this order: caller callback, both destroys, then the optional destroy
                // effect. The dummy transform is still usable there because Destroy takes effect
                // at the end of the frame.
                finalSequence.AppendCallbackFix(() =>
                 {
                     if (onComplete != null)
                         onComplete();
                     GameObject.Destroy(dummyHolder);
                     GameObject.Destroy(holder);
                     if (isRemove)
                         PlayCardDestroy(dummyHolder.transform);
                 });
            }
            {
                Holder.Add(finalSequence);
            }
        }

        /// <summary>
        /// Places the holder at the library top, 1% scale and face down, then moves it under the
        /// hand while keeping its world pose. It joins the Bézier path, the holder's rotation to
        /// zero, and a delayed face-up turn of both cards.
        /// </summary>
        private Sequence MakeDrawTween(Transform holderTransform, Transform dummyTransform, int libraryCount)
        {
            var sequence = DOTween.Sequence();

            // relative transform setting
            var library = GameSystem.FindModule<BattlefieldModule>().OpponentLibrary;
            var libraryTransform = library.GetTopTransform();

            var mesg = new UpdateLibraryMessage();
            mesg.Count = libraryCount;
            mesg.Player = playerNo;
            mesg.Dispatch();

            // Parenting to the library first lets the local pose be copied directly from the
            // library top.
            holderTransform.SetParent(library.transform);
            holderTransform.localPosition = libraryTransform.localPosition;
            holderTransform.localRotation = libraryTransform.localRotation;
            holderTransform.localScale = libraryTransform.localScale * 0.01f;

            var cardTransform = holderTransform.GetChild(0);
            cardTransform.localPosition = Vector3.zero;
            cardTransform.localRotation = Quaternion.Euler(0, 180, 0);

            var detailCardTransform = holderTransform.GetChild(1);
            detailCardTransform.localPosition = Vector3.zero;
            detailCardTransform.localRotation = Quaternion.Euler(0, 180, 0);

            // Transform for dummy
            var on = false;          // Animation switch

            dummyTransform.SetAsFirstSibling();
            dummyTransform.GetChild(0).localPosition = Vector3.zero;

            // change parent & local transform setting
            holderTransform.SetParent(transform);
            // Only the detail card stays active inside the holder.
            cardTransform.gameObject.SetActive(false);

            // Centering Path Tween setting
            sequence.Join(MakeShowCenterPathTween(holderTransform));

            // Centering Rotation Tween setting
            var centerRotationTween = holderTransform.transform.DOLocalRotate(
                                                Vector3.zero, PresentationDataRepository.Data.PlayerHand.CenterPositionDuration, RotateMode.Fast)
                .SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);
            sequence.Join(centerRotationTween);

            // Details rotation Tween setting
            var rotateCardTween = cardTransform.DOLocalRotate(
                                        new Vector3(0, -180, 0),
                                        PresentationDataRepository.Data.PlayerHand.CenterRotationDuration,
                                        RotateMode.LocalAxisAdd)
                .SetDelay(PresentationDataRepository.Data.PlayerHand.CenterRotationStartDelay)
                .SetEase(PresentationDataRepository.Data.PlayerHand.CenterRotationEase);
            sequence.Join(rotateCardTween);

            var rotateDetailCardTween = detailCardTransform.DOLocalRotate(
                                        new Vector3(0, -180, 0),
                                        PresentationDataRepository.Data.PlayerHand.CenterRotationDuration,
                                        RotateMode.LocalAxisAdd)
                .SetDelay(PresentationDataRepository.Data.PlayerHand.CenterRotationStartDelay)
                .SetEase(PresentationDataRepository.Data.PlayerHand.CenterRotationEase);
            sequence.Join(rotateDetailCardTween);

            // Callback for dummy
            sequence.OnUpdate(() =>
            {
                if (on == false)
                {
                    dummyTransform.gameObject.SetActive(true);
                    on = true;
                }

                dummyTransform.localPosition = holderTransform.localPosition;
                dummyTransform.localRotation = holderTransform.localRotation;
                dummyTransform.localScale = holderTransform.localScale;

                dummyTransform.GetChild(0).localRotation = detailCardTransform.localRotation;
                dummyTransform.GetChild(0).localScale = detailCardTransform.localScale;
            });

            return sequence;
        }

        /// <summary>
        /// Same camera-following Bézier as ShowCenterCard. Here P1 offsets along the holder's right
        /// axis instead of its up axis, and the height comes from the first CardView found under
        /// the holder.
        /// </summary>
        private Tween MakeShowCenterPathTween(Transform holderTransform)
        {
            var cardView = holderTransform.GetComponentInChildren<CardView>();
            var cardRect = cardView.GetComponent<RectTransform>();
            var cardHeight = cardRect.GetWorldSize().y;
            var cam = gameCamera;
            var halfVerticalFOV = cam.fieldOfView * 0.5f;
            var distanceToPathEnd = cardHeight / Mathf.Tan(Mathf.Deg2Rad * halfVerticalFOV);
            var initialPosition = holderTransform.position;
            var initialRightVector = holderTransform.right;

            var controlPoints = new Vector3[4];
            controlPoints[0] = initialPosition;

            float t = 0.0f;
            var centeringTween = DOTween.To(() => 
            {
                return t;
            }, (float t_) => 
            {
                t = t_;
                var cameraDirection = (cam.transform.position - initialPosition);
                var horizontalDistance = Vector3.Dot(cam.transform.forward, -cameraDirection);
                // Distance along -initialRight needed to reach the camera's position measured on
                // the camera's right axis.
                var verticalDistance = Vector3.Dot(cam.transform.position - initialPosition, cam.transform.right) / Vector3.Dot(-initialRightVector, cam.transform.right);

                controlPoints[1] = initialPosition - initialRightVector * verticalDistance;
                controlPoints[2] = cam.transform.position + cam.transform.forward * horizontalDistance;
                controlPoints[3] = cam.transform.position + cam.transform.forward * distanceToPathEnd + cam.transform.up * cardHeight / 8.0f;

                var oneMinusT1 = (1.0f - t);
                var oneMinusT2 = (1.0f - t) * (1.0f - t);
                var oneMinusT3 = (1.0f - t) * (1.0f - t) * (1.0f - t);
                var a = 3.0f * oneMinusT2 * t;
                var b = 3.0f * oneMinusT1 * t * t;
                var c = t * t * t;

                holderTransform.position = oneMinusT3 * controlPoints[0] + a * controlPoints[1] + b * controlPoints[2] + c * controlPoints[3];
            },1.0f, PresentationDataRepository.Data.PlayerHand.CenterPositionDuration).SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);

            return centeringTween;
        }


        // Play effect on specific target
        private void PlayCardDestroy(Transform target)
        {
            // Plays the destroy effect on the target with a fixed offset and scale. It then
            // reparents the effect to the target's parent so destroying the target does not also
            // destroy the effect.
            PlayableDirectorHelper effectObj 
                = DirectorTool.PlayOnce(
                    "Prefabs/FX001/Fx_Duel_CardDestroy_TypeC", target);
            
            RectTransform effectObjTransform = effectObj.GetOrAddComponent<RectTransform>();
            effectObjTransform.anchoredPosition3D = new Vector3(0f, 13f, 0f);
            effectObjTransform.localScale = Vector3.one * 3.38f;
            effectObj.transform.SetParent(target.parent);
        }

        private void PlayCardReusable(Transform target)
        {
            // Same placement as PlayCardDestroy, but applied through the presentation's InitAction
            // once the effect is created.
            var presen = new PlayReuseableCardPresentation();
            presen.TargetTransform = target;
            presen.InitAction = (eff) =>
            {
                RectTransform effectObjTransform = eff.GetOrAddComponent<RectTransform>();
                effectObjTransform.anchoredPosition3D = new Vector3(0f, 13f, 0f);
                effectObjTransform.localScale = Vector3.one * 3.38f;
                eff.transform.SetParent(target.parent);
            };
            presen.Dispatch();
        }

        /// <summary>
        /// Linear scan of direct hand children that returns the first element whose card id
        /// matches. It finds cards by HandCardElement rather than through cardDictionary.
        /// </summary>
        private SELRINOR.UI.HandCardElement FindHandCardElementByCardID(int cardID)
        {
            foreach (Transform tr in transform)
            {
                var hce = tr.GetComponent<SELRINOR.UI.HandCardElement>();
                if (hce != null && hce.GetCardID() == cardID)
                {
                    return hce;
                }
            }

            return null;

        }
        #endregion
        #endregion

        /// <summary>
        /// True after a hide message until the next show message.
        /// </summary>
        public bool IsHide() => isHide;
    }
}
