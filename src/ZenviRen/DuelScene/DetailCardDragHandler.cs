/*
 * Lets the player drag a hand card out of the open detail-card view. A begin-drag on the detail
 * card finds the matching hand card and arms the handler (Ready). Once the pointer has travelled
 * 100 units, the handler closes the detail view, scales the card up and switches to Dragging. From
 * then on, Update moves the hand card to the mouse every frame and dispatches DragByDetail. When
 * the button is released or it stops being the player's turn and phase, Update sends a synthetic
 * MVUIUp to "CardSprite" for the card's hit box, so the hand treats it as a normal drop.
 * Initialize must run before input arrives, because the handlers use the modules it resolves.
 */
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    partial class DetailCardDragHandler : MonoBehaviour
    {
        /// <summary>
        /// worldCamera comes from the "Front Layers" canvas and is the camera used to convert
        /// screen points into this RectTransform's local space.
        /// </summary>
        public void Initialize()
        {
            main = GameSystem.FindModule<DuelSceneMainModule>();
            detailCard = GameSystem.FindModule<UI.DetailCardModule>();
            myHand = GameSystem.FindModule<MyPlayerHandModule>();
            state = State.Neutral;
            rect = GetComponent<RectTransform>();
            worldCamera = GameObjectEx.Find<Canvas>("Front Layers").worldCamera;
        }
        
        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }
        
        private void Update()
        {
            // Only the Dragging state does per-frame work; Neutral and Ready wait for UI messages.
            if (state == State.Dragging)
            {
                if (Input.GetMouseButton(0) && myHand.IsMyTurnAndPhase)
                {
                    Drag();
                }
                else
                {
                    // Ends the drag by impersonating a pointer-up on the hand card's hit box, then
                    // returns to Neutral.
                    var msg = new MVUIInputModule.MVUIUp();
                    msg.GameObject = handCardBehaviour.HitBox;
                    msg.Dispatch("CardSprite");

                    state = State.Neutral;
                }
            }
        }

        /// <summary>
        /// The mouse position is mapped into local space and written to the card's
        /// anchoredPosition. handOrigin, the card's place in the hand, goes to SimulateDrag.
        /// </summary>
        private void Drag()
        {
            var mp = Input.mousePosition;
            var position = ScreenPointToLocalPoint(mp);
            selectedRect.anchoredPosition = position;
            handCardBehaviour.SimulateDrag(handOrigin);
            var msg = new DragByDetail();
            msg.GameObject = handCardBehaviour.HitBox;
            msg.Dispatch();
        }

        private Vector2 ScreenPointToLocalPoint(Vector2 currentPosition)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, currentPosition, worldCamera, out localPoint);
            return localPoint;
        }
        
        /// <summary>
        /// Each guard leaves the state Neutral: observe mode, a drag already in progress, no detail
        /// module, a card not in the player's hand, or no behaviour or RectTransform for it.
        /// </summary>
        [Handler("DetailCard")]
        private void OnHandle(MVUIInputModule.MVUIBeginDrag msg)
        {
            if (myHand.IsObserveMode)
            {
                return;
            }
            
            if (state != State.Neutral)
            {
                return;
            }
            if (detailCard == null)
            {
                return;
            }
            var cardId = detailCard.GetCardId();
            if (myHand == null)
            {
                return;
            }
            var card = myHand.GetCard(cardId);
            if (card == null)
            {
                return;
            }

            handCardBehaviour = myHand.GetHandCardBehaviour(cardId);
            if (handCardBehaviour == null)
            {
                return;
            }
            selectedRect = handCardBehaviour.GetComponent<RectTransform>();
            if (selectedRect == null)
            {
                return;
            }
            // startPosition is used for the drag-distance threshold, and handOrigin is the card's
            // resting position passed to SimulateDrag.
            startPosition = msg.Origin;
            handOrigin = selectedRect.anchoredPosition;
            state = State.Ready;
        }

        [Handler("DetailCard")]
        private void OnHandle(MVUIInputModule.MVUIDrag msg)
        {
            if (myHand.IsObserveMode)
            {
                return;
            }
            if (state != State.Ready)
            {
                return;
            }

            // Distance is measured from the begin-drag point. A move of 60 units keeps the state
            // Ready, while 120 units starts the real drag.
            var dragLength = Vector3.Distance(startPosition, msg.Origin);
            if (dragLength < 100)
            {
                return;
            }

            // The card id is read before Close, while the detail module still holds it.
            int cardId = detailCard.GetCardId();
            detailCard.Close();

            main.UpdateRecommendSlot(cardId);

            handCardBehaviour.transform.DOScale(new Vector3(PresentationDataRepository.Data.PlayerHand.SelectCardScale,
                    PresentationDataRepository.Data.PlayerHand.SelectCardScale, 1), PresentationDataRepository.Data.PlayerHand.SelectCardDuration)
                .SetEase(PresentationDataRepository.Data.PlayerHand.SelectCardEase);

            // Snaps the card under the pointer right away, so it does not wait for the next Update
            // to jump.
            selectedRect.anchoredPosition = ScreenPointToLocalPoint(msg.Origin);
            state = State.Dragging;
        }
        
        [Handler("DetailCard")]
        private void OnHandle(MVUIInputModule.MVUIUp msg)
        {
            // Any pointer-up on the detail card returns to Neutral, which also cancels a Ready
            // state that never passed the threshold.
            state = State.Neutral;
        }
    }
}
