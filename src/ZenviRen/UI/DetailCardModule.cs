/*
 * Shows the detail-card popup in a duel and reports which action the player picked. Open spawns a
 * pooled detail card and shows the action buttons allowed this turn. It pushes the popup onto the
 * modal stack and starts the open animation. Each action button stores a Mode and calls Close.
 * Close dispatches the neutral and hide messages and starts the close animation. That animation's
 * completion despawns the card, deactivates the object, pops the popup and replies to any pending
 * ClosePopupRequest. After the close, callers read the choice through IsUseMode, IsMoveMode or
 * IsDiscardMode. isInputBlock stops all input handlers while the close animation plays.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Cutscene;
using ZenviRen.Presentation;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;

namespace ZenviRen.UI
{
    public partial class DetailCardModule : Module, IPopup
    {
        /// <summary>
        /// Records which action button closed the popup; ResetMode puts it back to None on every
        /// Open.
        /// </summary>
        enum Mode
        {
            None    = 0,
            Use     = 1,
            Move    = 2,
            Discard = 3,
        }

        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private Transform transform;

        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup/FlowText")]
        private FlowText flowText;

        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private ZenviRen.UI.Modal.DetailCardUIAnimation cardUIAnimation;

        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private ZenviRen.UI.Modal.ButtonGroupUIAnimation buttonUIAnimation;

        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup/ContentsGroup")]
        private LayoutGroup layoutGroup;

        /// <summary>
        /// A close request accepted from the modal system is held here until the close animation
        /// finishes, then replied to and cleared.
        /// </summary>
        private ClosePopupRequest closePopupRequest;

        private Button useButton;
        private Button moveButton;
        private Button markDiscardButton;    // 버릴 카드로 표시

        CardDesc currentCard;

        private Mode mode;
        /// <summary>
        /// Set at the start of CloseAnimation and cleared on its completion or on the next
        /// OpenAnimation, so clicks during the fade-out are ignored.
        /// </summary>
        private bool isInputBlock = false;
        
        private StoryDuelModule storyDuelModule;


        /// <summary>
        /// Set from outside; Open shows no action button at all while it is false.
        /// </summary>
        public bool IsMyPlayerMyMainTurn
        {
            get;
            set;
        }

        public bool MyPlayerNo
        {
            get;
            private set;
        }

        public GameObject GameObject
        {
            get { return gameObject; }
        }

        public bool IsSytemPopup
        {
            get;
            set;
        }

        public bool UseBackButton
        {
            get { return true; }
        }

        /// <summary>
        /// Lazy lookup of the story duel module; it may stay null outside story duels, so every use
        /// checks it.
        /// </summary>
        StoryDuelModule StoryDuelModule
        {
            get
            {
                // Only a found module is cached; a null lookup is retried on the next access.
                if (storyDuelModule == null)

                {
                    storyDuelModule = Melvezo.GameSystem.FindModule<StoryDuelModule>();
                }

                return storyDuelModule;
            }
        }

        [Handler("DetailCard/CloseButton")]
        private void OnCloseBtnClicked(MVUIInputModule.MVUIClick msg)
        {
            if (isInputBlock) return;

            SoundModule.PlayUISound(UISound.Cancel);
            Close();
        }

        [Handler("DetailCard/Button1")]
        private void OnUseButtonClicked(MVUIInputModule.MVUIClick msg)
        {
            if (isInputBlock) return;

            SoundModule.PlayUISound(UISound.Click);
            mode = Mode.Use;
            Close();
        }

        [Handler("DetailCard/Button2")]
        private void OnMoveButtonClicked(MVUIInputModule.MVUIClick msg)
        {
            if (isInputBlock) return;

            SoundModule.PlayUISound(UISound.Click);
            mode = Mode.Move;

            // Move also sends a move recommendation for the current card before closing;
            // currentCard is not cleared by Close, so GetCardId still returns it afterwards.
            var updateMes = new DuelSceneMainModule.UpdateMoveRecommendationMessage();
            updateMes.CardId = this.GetCardId();
            updateMes.Dispatch();

            Close();
        }

        [Handler("DetailCard/Button3")]
        private void OnDiscardButtonClicked(MVUIInputModule.MVUIClick msg)
        {
            if (isInputBlock) return;

            SoundModule.PlayUISound(UISound.Click);
            mode = Mode.Discard;
            Close();
        }

        [RequestHandler]
        void IPopup.OnHandler(ClosePopupRequest msg)
        {
            // The request is answered at once when this popup cannot take it: input is blocked, it
            // targets another popup, a request is already pending, or the popup is hidden.
            // Otherwise the reply is deferred until the close animation completes.
            if (isInputBlock || msg.Popup != this || closePopupRequest != null || gameObject.activeSelf == false)
            {
                msg.Reply();
                return;
            }

            SoundModule.PlayUISound(UISound.Cancel);
            closePopupRequest = msg;
            Close();
        }

        public override void OnRegistered()
        {
            // Button1, Button2 and Button3 match the Use, Move and Discard handler paths above.
            cardSpritePosition = transform.FindChildByName("CardGroup").gameObject;
            useButton          = transform.FindChildByName("Button1").GetComponent<Button>();
            moveButton         = transform.FindChildByName("Button2").GetComponent<Button>();
            markDiscardButton  = transform.FindChildByName("Button3").GetComponent<Button>();

            useButton.GetComponentInChildren<Text>().SetTextTranslator("Text/DuelScene/DetailCardModule/UseCard");
            moveButton.GetComponentInChildren<Text>().SetTextTranslator("Text/DuelScene/DetailCardModule/MoveCard");
            markDiscardButton.GetComponentInChildren<Text>().SetTextTranslator("Text/DuelScene/DetailCardModule/SwitchCard");
        }

        /// <summary>
        /// Waits one frame before storing the mode and closing.
        /// </summary>
        IEnumerator ChangeMode(Mode mode)
        {
            yield return null;

            this.mode = mode;
            this.Close();
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void Open(CardDesc cardDesc, bool useBtn, bool isMovable, bool isFromMyHand = false, bool discardBtn = false, Vector3 startPosition = new Vector3())
        {
            // A second Open while the popup is visible is ignored, so the shown card is never
            // replaced mid-display.
            if (gameObject.activeSelf)
            {
                return;
            }

            gameObject.SetActive(true);
            // Paired with the PopPopup sent from the close animation's completion.
            new ModalModule.PushPopup { Popup = this }.Dispatch();

            // Clears the previous choice so an old Use, Move or Discard result is not read for the
            // new card.
            ResetMode();

            currentCard = cardDesc;

            // The story duel sees the shown card before its scenario runs; Close sets it back to
            // null.
            if (StoryDuelModule != null)
            {
                StoryDuelModule.Duel.currentDetailCard = cardDesc;
                StoryDuelModule.ProcessScenario();
            }

            cardSprite = EffectPrefabPool.Spawn("Prefabs/UI/Card/CARD_Detail", cardSpritePosition.transform);
            cardSprite.transform.localPosition = Vector3.zero;
            // Made the first sibling under the card group, so Unity UI draws it behind the other
            // children there.
            cardSprite.transform.SetAsFirstSibling();

            var cardView = cardSprite.GetComponent<CardView>();

            var cardData = CardDataRepository.GetCardData(cardDesc);
            cardView.Set(cardData, cardDesc.Level, 0);

            // Every action button needs the player's main turn. Discard also needs a card from the
            // player's own hand, and discardBtn only sets whether it is clickable, so it can be
            // visible but disabled.
            useButton.SetActive(useBtn && IsMyPlayerMyMainTurn);
            moveButton.SetActive(isMovable && IsMyPlayerMyMainTurn);
            markDiscardButton.SetActive(IsMyPlayerMyMainTurn && isFromMyHand);
            markDiscardButton.interactable = discardBtn;

            cardUIAnimation.SetCard(cardView.transform);
            Chore.Execute(OpenAnimation(startPosition));

            new GyroscopeDetailCard.Open(cardSprite).Dispatch();

            flowText.Stop();
            // Non-event cards scroll their summary text and hide the use guide; event cards show
            // the use guide instead. The flow text is stopped first in both cases.
            if (cardData.cardType != CardType.EventCard)
            {
                flowText.Init(LocalizationDataRepository.TranslateText(cardData.summaryKey));
                flowText.Play();

                // 사용 가이드 숨김
                new UseGuideModule.Hide().Dispatch();
            }
            else
            {
                // 행동 카드(사건)는 사용 가이드 표시
                new UseGuideModule.Show { CardDesc = cardDesc }.Dispatch();
            }

            GameSystem.FindModule<CutsceneController>().Continue(YieldType.UI);
            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
        }

        public void SetParameters(int? hp, int? attack)
        {
            // Only card prefabs with a detail layout take the changed values.
            CardViewDetailLayout layout = cardSprite.GetComponent<CardViewDetailLayout>();
            if (layout != null)
                layout.ChangeParameters(hp, attack);
        }

        public void HideButtonsExceptClose()
        {
            useButton.SetActive(false);
            moveButton.SetActive(false);
            markDiscardButton.SetActive(false);
        }

        public void Close()
        {
            // The object stays active until the close animation completes, so this guard only
            // stops closes after that point.
            if (gameObject == null || gameObject.activeSelf == false)
                return;

            new GyroscopeDetailCard.Close().Dispatch();

            // 사용 가이드 숨김
            new UseGuideModule.Hide().Dispatch();

            // SetNeutral is sent only when a card has been shown, using its card id.
            if (currentCard != null)
            {
                var msg = new SetNeutral();
                msg.CardId = currentCard.CardId;
                msg.Dispatch();
            }

            Chore.Execute(new System.Func<IEnumerator>(CloseAnimation));

            if (StoryDuelModule != null && StoryDuelModule.Duel != null)
            {
                StoryDuelModule.Duel.currentDetailCard = null;
            }
        }

        /// <summary>
        /// Goes through the same animated Close.
        /// </summary>
        public void QuickClose()
        {
            Close();
        }

        public bool IsOpen()
        {
            if (gameObject == null)
                return false;

            return gameObject.activeSelf;
        }

        public int GetCardId()
        {
            // Returns -1 when no card has been shown yet.
            if (currentCard == null)
                return -1;

            return currentCard.CardId;
        }

        public string GetCardName()
        {
            // Needs a card to have been shown; currentCard is set in Open and never cleared.
            return currentCard.Name;
        }

        public CardType GetCardType()
        {
            var cardData = CardDataRepository.GetCardData(currentCard);

            return cardData.cardType;
        }

        public bool IsUseMode()
        {
            return mode == Mode.Use;
        }

        public bool IsMoveMode()
        {
            return mode == Mode.Move;
        }

        public bool IsDiscardMode()
        {
            return mode == Mode.Discard;
        }

        public void ResetMode()
        {
            mode = Mode.None;
        }

        public Vector3 GetDiscardButtonPosition()
        {
            return markDiscardButton.transform.position;
        }

        IEnumerator OpenAnimation(Vector3 startPosition)
        {
            // Open and close tweens share one key, so starting either one kills whichever is still
            // running.
            ActiveTweenPool.Instance.Kill(this.GetHashCode());

            // Clears the block in case a close animation was cut off by this open.
            isInputBlock = false;

            layoutGroup.enabled = true;
            // The layout group lays out the children while placed 2000 units off to the side. Once
            // displaying, it is disabled and recentred so the animations record those laid-out
            // spots as their default positions.
            layoutGroup.transform.localPosition = new Vector3(2000f, 0, 0);

            yield return WaitFor.OnDisplaying();

            layoutGroup.enabled = false;
            layoutGroup.transform.localPosition = Vector3.zero;
            cardUIAnimation.UpdateDefaultPosition();
            buttonUIAnimation.UpdateDefaultPosition();

            // Appended, so the card animates in first and the buttons follow.
            Sequence s = DOTween.Sequence();
            s.Append(cardUIAnimation.Show(startPosition));
            s.Append(buttonUIAnimation.Show());
            s.Play();

            ActiveTweenPool.Instance.Add(this.GetHashCode(), s);
        }

        IEnumerator CloseAnimation()
        {
            ActiveTweenPool.Instance.Kill(this.GetHashCode());

            isInputBlock = true;

            yield return WaitFor.OnDisplaying();

            Sequence s = DOTween.Sequence();
            // Joined, so the card and the buttons hide at the same time.
            s.Join(cardUIAnimation.Hide());
            s.Join(buttonUIAnimation.Hide());
            // On completion the card is returned to the pool, the object is hidden, input is
            // unblocked, the popup is popped, and only then is any held close request answered.
            s.OnComplete(() =>
            {
                EffectPrefabPool.Despawn(cardSprite);
                cardSprite = null;

                if (gameObject != null)
                {
                    gameObject.SetActive(false);
                }

                isInputBlock = false;

                // 팝업을 닫을 것을 알립니다.
                new ModalModule.PopPopup { Popup = this }.Dispatch();
                
                if (closePopupRequest != null)
                {
                    closePopupRequest.Reply();
                    closePopupRequest = null;
                }

            });
            s.Play();

            // Registered under the same key so a following Open can kill it.
            ActiveTweenPool.Instance.Add(this.GetHashCode(), s);
        }
    }
}
