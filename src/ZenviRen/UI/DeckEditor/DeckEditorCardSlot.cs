/*
 * A deck editor card slot holds either nothing or one card. It keeps that card's index, data and
 * level, and a StatusSelector shows the matching Empty or Card state. Subclasses report their
 * SlotType and may override how cards are set, cleared and flipped. A click on a filled slot
 * dispatches a message to open the card detail popup, and drag permission depends both on a flag
 * and on the slot holding a card.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using ZenviRen.DeckEditor;
using static ZenviRen.UI.Modal.ModalModule;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.Sound;

namespace ZenviRen.UI.DeckEditor
{
    public abstract class DeckEditorCardSlot : MVUIPartBehaviour
    {
        #region Properties
        public abstract SlotType Type { get; }

        /// <summary>
        /// Taken from the sibling position, so moving the slot in the hierarchy changes its index.
        /// </summary>
        public int SlotIndex { get => transform.GetSiblingIndex(); }

        public int CardIndex { get => cardindex; }
        public CardData CardData { get => cardData; }
        public int Level { get => level; }
        public SlotState State => state;
        /// <summary>
        /// The setter greys out the card view whenever dragging is off; the getter also returns
        /// false for an empty slot even while the flag is on.
        /// </summary>
        public bool Dragable
        {
            set
            {
                dragable = value;
                cardView.IsGrayscale = !dragable;
            }
            get => dragable && state == SlotState.Card;
        }

        protected override void Awake()
        {
            base.Awake();
            cardButton.onClick.AddListener(OnCardClicked);
        }

        [SceneObject("./")]
        StatusSelector slotStateSelector;

        [SceneObject("./Card")]
        Button cardButton;

        [SceneObject("./Card/CARD_RT")]
        protected CardViewImage cardView;
        #endregion

        #region Virtual Method
        /// <summary>
        /// Passing null clears the slot through ResetCard.
        /// </summary>
        public virtual void SetCard(CardElement element)
        {
            if (element == null)
            {
                ResetCard();
                return;
            }

            this.state = SlotState.Card;
            // The enum name is the selector key, so renaming a SlotState value changes which
            // selector state is chosen.
            slotStateSelector.Set(state.ToString());

            cardElement = element;
            cardindex = element.Index;
            cardData = element.CardData;
            level = element.Level;

            cardView.SetActive(true);
            cardView.transform.eulerAngles = Vector3.zero;
            cardView.Set(cardData, level);

            // The pointer handler on the card view is switched off if present, so clicks reach
            // only the card button's handler.
            if (cardView.GetComponent<ShowDetailCardPointerHandler>() != null)
                cardView.GetComponent<ShowDetailCardPointerHandler>().enabled = false;
        }

        /// <summary>
        /// viewer refactoring 전용. element를 강제로 만들수 없는 구조라 어쩔수 없이파라메터 분리
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <param name="cardData"></param>
        public void SetCard(CardInfo cardInfo, CardData cardData)
        {
            // Only the visuals and state change here: the element, index, data and level keep
            // their earlier values, so the properties and the click handler still see the last
            // card set by element or the reset values.
            state = SlotState.Card;
            slotStateSelector.Set(state.ToString());

            cardView.SetActive(true);
            cardView.transform.eulerAngles = Vector3.zero;
            cardView.Set(cardData, cardInfo.Level);
        }


        /// <summary>
        /// Uses -1 for the index and level to mark the slot as empty; the card view itself stays
        /// active.
        /// </summary>
        protected virtual void ResetCard()
        {
            this.state = SlotState.Empty;
            slotStateSelector.Set(state.ToString());

            cardElement = null;
            cardindex = -1;
            cardData = null;
            level = -1;
        }
        #endregion


        #region Animation Sequence
        public virtual Sequence GetFlipFrontsideSequence(bool isImmediatley = false)
        {
            return cardView.GetCardAnimation().GetFlipFrontsideSequence(isImmediatley);
        }

        public virtual Sequence GetFlipBacksideSequence(bool isImmediatley = false)
        {
            return cardView.GetCardAnimation().GetFlipBacksideSequence(isImmediatley);
        }

        public virtual Sequence GetFlipEmptySequence(bool isImmediatley = false)
        {
            return cardView.GetCardAnimation().GetFlipEmptySequence(isImmediatley);
        }

        /// <summary>
        /// Inserting at the delay makes the scale-up start that many seconds after play.
        /// </summary>
        public void PlayCardScaleUp(float delay = 0f)
        {
            var sequence = DOTween.Sequence();
            sequence.Insert(delay, cardView.GetCardAnimation().GetScaleUpSequence());
            sequence.Play();
        }

        public void PlayCardScaleDown()
        {
            // Plays at once, with no delay option, unlike the scale-up.
            var sequence = DOTween.Sequence();
            sequence.Append(cardView.GetCardAnimation().GetScaleDownSequence());
            sequence.Play();
        }
        #endregion

        #region Member Variable

        // state Data
        int cardindex;
        CardData cardData;
        int level;
        bool dragable = false; //강제로 드래그 할수 없는 상태로 만듬 다음단계로 넘어가려면 확인버튼을 누르는 형태로 변경

        //Text
        const string STR_CARD_COUNT = "<Color=#ffffff>{0}</color> / {1}";

        protected CardElement cardElement;

        SlotState state;
        public enum SlotState
        {
            Empty,
            Card,
        }

        public enum SlotType
        {
            Binder,
            Deck,
        }
        #endregion

        #region Event Handler
        void OnCardClicked()
        {
            // An index of -1 means the slot was reset, so the click is ignored.
            if (cardindex == -1)
                return;

            OpenDeckEditorDetailCardPopup msg = new OpenDeckEditorDetailCardPopup();
            msg.CardElement = cardElement;
            // The slot's world position is passed so the popup can open from the slot.
            msg.StartPosition = transform.position;
            msg.Dispatch();
            SoundModule.PlayUISound(UISound.Click, cardButton.gameObject);
        }
        #endregion
    }
}
