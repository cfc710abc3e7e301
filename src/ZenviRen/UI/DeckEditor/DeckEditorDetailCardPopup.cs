/*
 * Shows one card's details in the deck editor and turns button presses into messages for other
 * modules. Initialize fills the card view, upgrade gauge, deck and info buttons from a CardElement
 * and opens the popup, and Update messages later refresh part of that view through UpdateUI. Each
 * action button closes the popup quickly, then dispatches a level-up, deck or modal message. The
 * open and close tweens animate the card and buttons and dispatch input-block messages, and
 * closing disables the FxPro component that Awake enabled. The click handlers read cardElement,
 * which Initialize or UpdateUI sets.
 */
using static ZenviRen.Data.DB;
using ZenviRen.DeckEditor;
using static ZenviRen.DuelScene.GyroscopeDetailCard;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using static ZenviRen.ReddotMessage;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    public class DeckEditorDetailCardPopup : BasePopup
    {
        /// <summary>
        /// Carries a refreshed card and its indicator flags; Handler applies it only while the
        /// popup is active in the hierarchy.
        /// </summary>
        public class Update : MessageBase
        {
            public CardElement CardElement;
            public bool IsCardEnhanceIndicator;
            public bool IsCardNewIndicator;
        }

        /// <summary>
        /// Dispatched by AddToDeck with the shown card; this popup does nothing more with it.
        /// </summary>
        public class ClickedAddToDeck : MessageBase
        {
            public CardElement CardElement;
        }

        /// <summary>
        /// Both animation components sit on the popup root and drive the open and close sequences.
        /// </summary>
        [SceneObject("./")] ButtonGroupUIAnimation buttonUIAnimation;

        [SceneObject("./")] DetailCardUIAnimation cardUIAnimation;
        
        [SceneObject("./CARD_Detail")] private CardViewDetailLayout card;
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./CollectionHintButton")] private Button getInfoButton;

        [SceneObject("./MaxLevelDecomposeButton")]
        private Button maxLevelDecomposeButton;

        [SceneObject("./UpgradeGauge")] private MVProgressBar progressBar;
        [SceneObject("./UpgradeGauge")] private StatusSelector upgradeGaugeStatus;
        [SceneObject("./UpgradeGauge/Text")] private Text upgradeCountText;

        [SceneObject("./UpgradeButton")] private Button upgradeButton;

        [SceneObject("./UpgradeButton")]
        private StatusSelector upgradeButtonStatusSelector;

        [SceneObject("./AddToDeckButton")] private Button addToDeckButton;

        [SceneObject("./RemoveFromDeckButton")]
        private Button removeFromDeckButton;

        [SceneObject("./InfoText")] private Text infoText;
        [SceneObject("./FlowText")] private FlowText flowText;

        private CardElement cardElement = null;
        public CardData CardData => cardElement?.CardData;
        /// <summary>
        /// Card animation origin used by GetOpenSequence, stored by Initialize.
        /// </summary>
        private Vector3 startPosition;
        /// <summary>
        /// Stays null if Root/GameCamera is not found; the close sequence checks for null before
        /// disabling it.
        /// </summary>
        FxPro fxPro;

        /// <summary>
        /// ANDed in SetupUpgrade with whether the card can afford an upgrade before the red dot is
        /// shown.
        /// </summary>
        private bool isCardEnhanceIndicator = false;
        private bool isCardNewIndicator = false;

        /// <summary>
        /// Wires every button once; in each listener the action runs before its sound.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(
                () =>
                {
                    Close();
                    SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
                });
            upgradeButton.onClick.AddListener(
                () =>
                {
                    CardLevelUp();
                    SoundModule.PlayUISound(UISound.Click, upgradeButton.gameObject);
                });

            addToDeckButton.onClick.AddListener(
                () =>
                {
                    AddToDeck();
                    SoundModule.PlayUISound(UISound.Confirm, addToDeckButton.gameObject);
                });
            removeFromDeckButton.onClick.AddListener(
                () =>
                {
                    RemoveFromDeck();
                    SoundModule.PlayUISound(UISound.Confirm, removeFromDeckButton.gameObject);
                });
            getInfoButton.onClick.AddListener(
                () =>
                {
                    ShowGetInfo();
                    SoundModule.PlayUISound(UISound.Click, getInfoButton.gameObject);
                });
            maxLevelDecomposeButton.onClick.AddListener(
                () =>
                {
                    ShowSelectDecompose();
                    SoundModule.PlayUISound(UISound.Click, maxLevelDecomposeButton.gameObject);
                });

            var go = GameObject.Find("Root/GameCamera");
            if (go != null)
            {
                fxPro = go.GetComponent<FxPro>();
                fxPro.enabled = true;
            }
            
            // The warning band on the card view is hidden on every close, whichever path closed
            // the popup.
            OnClose += () =>
            {
                card.HideWarningBand();
            };
        }

        [Handler]
        private void Handler(Update msg)
        {
            // Updates are dropped while the popup is hidden.
            if (!gameObject.activeInHierarchy)
                return;

            UpdateUI(msg.CardElement, msg.IsCardEnhanceIndicator, msg.IsCardNewIndicator);
        }

        public void Initialize(CardElement cardElement, bool isCardEnhanceIndicator, bool isCardNewIndicator, Vector3 startPosition)
        {
            this.cardElement = cardElement;
            this.isCardEnhanceIndicator = isCardEnhanceIndicator;
            this.isCardNewIndicator = isCardNewIndicator;
            this.startPosition = startPosition;
            
            // The card view is filled first, then an Open message is dispatched with the card's
            // GameObject.
            card.Set(cardElement.CardData, cardElement.Level);
            new Open(card.gameObject).Dispatch();
            
            // 카드 업그레이드 버튼
            SetupUpgrade(cardElement);

            // 덱 추가 / 덱 제거 버튼
            var info = string.Empty;

            // Exactly one of the add and remove buttons is visible, and the info text key follows
            // the same choice.
            if (cardElement.IsInDeck)
            {
                info = "Text/DeckEditorDetailCardPopup_new/IsInDeck";
                addToDeckButton.SetActive(false);
                removeFromDeckButton.SetActive(true);
                infoText.SetTextTranslator(info);
            }
            else
            {
                addToDeckButton.SetActive(true);
                removeFromDeckButton.SetActive(false);
                info = "Text/DeckEditorDetailCardPopup_new/DeckIsNotFull";
                infoText.SetTextTranslator(info);
            }

            // 획득 스테이지 확인 / 카드 상점구입 버튼.
            var query = new CardModule.GetAcquirableStageIdList();
            query.CardName = cardElement.CardData.name;
            // True only when the query succeeds and returns at least one stage id.
            var isAcqA = query.Query() && query.AcquirableStageIdList.Count > 0;

            var query2 = new CardModule.IsMyCard();
            query2.CardName = cardElement.CardData.name;
            var isMyCard = query2.Query();

            // The hint button works if some stage gives the card, or if the player owns it and it
            // can be bought with gold.
            getInfoButton.interactable = isAcqA || (isMyCard && cardElement.CardData.IsPurchasableByGold());
            
            // Shown only when no level-up count remains and usable only with spare copies:
            // NextLevelUpCount 0 with Extra 3 gives an enabled button, with Extra 0 a disabled
            // one.
            maxLevelDecomposeButton.SetActive(cardElement.NextLevelUpCount <= 0);
            maxLevelDecomposeButton.interactable = cardElement.Extra > 0;

            var viewbuttons = new DeckEditorSceneModule.ViewButtons();

            // If the query succeeds, the scene's flags can hide buttons; decompose stays visible
            // only when both the level rule and the flag allow it. If it fails, the visibility set
            // above is kept.
            if (viewbuttons.Query())
            {
                getInfoButton.SetActive(viewbuttons.VIewGetInfoButton);
                maxLevelDecomposeButton.SetActive(
                    maxLevelDecomposeButton.GetActiveSelf() && viewbuttons.ViewDecomposeButton);
                progressBar.SetActive(viewbuttons.ViewUpgradeButton);
                upgradeButton.SetActive(viewbuttons.ViewUpgradeButton);
            }

            Open();
            flowText.Stop();
            // The summary is reset and reloaded each time; it scrolls only for non-event cards
            // whose text object is active.
            flowText.Init(LocalizationDataRepository.TranslateText(cardElement.CardData.summaryKey));
            if (cardElement.CardData.cardType != CardType.EventCard && flowText.gameObject.activeInHierarchy)
                flowText.Play();
        }

        /// <summary>
        /// Refreshes only the card view, the decompose button and the upgrade gauge; the deck
        /// buttons, the info text and the hint button keep their Initialize state.
        /// </summary>
        public void UpdateUI(CardElement cardElement, bool isCardEnhanceIndicator, bool isCardNewIndicator)
        {
            this.cardElement = cardElement;
            this.isCardEnhanceIndicator = isCardEnhanceIndicator;
            this.isCardNewIndicator = isCardNewIndicator;

            card.Set(cardElement.CardData, cardElement.Level);
            
            maxLevelDecomposeButton.SetActive(cardElement.NextLevelUpCount <= 0);
            maxLevelDecomposeButton.interactable = cardElement.Extra > 0;
            
            SetupUpgrade(cardElement);
        }

        public override Tween GetOpenSequence()
        {
            // After a 0.2 s delay, the card animates in from startPosition while the buttons
            // animate in, and input is unblocked on completion.
            var seq = DOTween.Sequence().Append(cardUIAnimation.Show(startPosition)).Join(buttonUIAnimation.Show())
                .OnComplete(() =>
                {
                    new DisableInputBlock().Dispatch();
                })
                .SetDelay(0.2f);
            return seq;
        }

        public override Tween GetCloseSequence()
        {
            // Unity's overloaded null check, which is true once the object is destroyed; no tween
            // is returned then.
            if (gameObject == null)
                return null;
            
            var seq = DOTween.Sequence();

            if (cardUIAnimation != null)
                seq.Join(cardUIAnimation.Hide());

            if (buttonUIAnimation != null)
                seq.Join(buttonUIAnimation.Hide());
            
            // Input is blocked while closing; both OnComplete and OnKill unblock it and disable
            // the effect, so a tween killed early does not leave input blocked.
            seq.OnStart(() =>
            {
                new EnableInputBlock().Dispatch();
            });
            
            // The callbacks use this captured reference rather than the field.
            var fx = fxPro;

            seq.OnComplete(() =>
            {
                new DisableInputBlock().Dispatch();
                if (fx != null)
                    fx.enabled = false;
            });
            seq.OnKill(() =>
            {
                new DisableInputBlock().Dispatch();
                if (fx != null)
                    fx.enabled = false;
            });

            return seq;
        }

        /// <summary>
        /// Level 1 adds one to both counts before comparing. For example, Level 1, Extra 2 and
        /// NextLevelUpCount 4 give extra 3 and next 5: the gauge is not upgradeable, the text reads
        /// "3/5" and the bar is at 0.6.
        /// </summary>
        private void SetupUpgrade(CardElement cardElement)
        {
            var extra = cardElement.Level == 1 ? cardElement.Extra + 1 : cardElement.Extra;
            var next = cardElement.Level == 1 ? cardElement.NextLevelUpCount + 1 : cardElement.NextLevelUpCount;
            var isEnforceable = extra >= next;

            // With next at 1 or less, the gauge shows full and the text shows the spare count, for
            // example "+2", or "0" when there are none.
            if (next > 1)
            {
                // 카드 진화게이지바
                upgradeGaugeStatus.Set(!isEnforceable ? "UnUpgradeable" : "Upgradeable");
                upgradeCountText.CheckDefaultFont().text = string.Format("{0}/{1}", extra, next);
                progressBar.Value = (float) extra / next;
            }
            else
            {
                upgradeGaugeStatus.Set("UnUpgradeable");
                upgradeCountText.CheckDefaultFont().text = (extra > 0 ? "+" : string.Empty) + extra;
                progressBar.Value = 1f;
            }

            // The button stays clickable whenever next is positive, even if extra is short of
            // next; only the red dot reflects affordability.
            upgradeButton.interactable = next > 0;
            UpdateCardIndicator(isEnforceable && isCardEnhanceIndicator, isCardNewIndicator);
        }

        /// <summary>
        /// Closes first, then either opens the level-up animation popup or sends the level-up
        /// request directly, depending on the "CardLevelUp" feature flag.
        /// </summary>
        private void CardLevelUp()
        {
            QuickClose();
            
            var useAnimation = FeatureMatrix.Get("CardLevelUp").Equals(FeatureOption.Enable);
            
            if (useAnimation)
            {
                var cardLevelUpPopup = new OpenCardLevelUpPopup();
                cardLevelUpPopup.CardElement = cardElement;
                cardLevelUpPopup.Dispatch();
            }
            else
            {
                var request = new ZenviRen.CardLevelUpModule.RequestCardLevelUp();
                request.CardName = cardElement.CardData.name;
                request.Level = cardElement.Level;
                request.Dispatch();
            }
        }

        private void AddToDeck()
        {
            QuickClose();
            
            var addDeck = new ClickedAddToDeck();
            addDeck.CardElement = cardElement;
            addDeck.Dispatch();
        }

        private void RemoveFromDeck()
        {
            QuickClose();
            
            var removeFromDeck = new DeckEditorMessage.RemoveFromDeck();
            // The deck is addressed by the element's Index, not by the card name.
            removeFromDeck.CardIndex = cardElement.Index;
            removeFromDeck.Dispatch();
        }

        /// <summary>
        /// Called from every SetupUpgrade, so each Initialize or UpdateUI with the new flag set
        /// queues the card name for new-mark removal again and dispatches the removal message.
        /// </summary>
        private void UpdateCardIndicator(bool upgardeIndicator, bool newindicator)
        {
            upgradeButtonStatusSelector.Set(
                !upgardeIndicator ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON);

            if (cardElement != null)
            {
                if (newindicator)
                {
                    var cardModule = Melvezo.GameSystem.FindModule<CardModule>();
                    cardModule.RemoveNewCards.Add(cardElement.CardData.name);
                    new RemoveCardIndicatorMessage().Dispatch();
                }
            }
        }

        private void ShowGetInfo()
        {
            if (cardElement == null)
                return;
            
            // The modal is addressed by the card's name string.
            new ZenviRen.UI.Modal.ModalModule.OpenAcquirableStagePopupCall(cardElement.CardData.name).Dispatch();
        }

        private void ShowSelectDecompose()
        {
            if (cardElement == null)
                return;

            var openSelectDecomposePopup = new ZenviRen.UI.Modal.ModalModule.OpenSelectDecomposePopup();
            // The raw name string is converted to CardName; CardCount passes the spare copies
            // (Extra) as the number available to decompose.
            openSelectDecomposePopup.CardName = EnumImpl<CardName>.FromRawValue(cardElement.CardData.name);
            openSelectDecomposePopup.Level = cardElement.Level;
            openSelectDecomposePopup.CardCount = cardElement.Extra;
            openSelectDecomposePopup.Dispatch();
        }
    }
}
