/*
 * Popup that shows one card's upgrade progress and lets the player either request that card or
 * send it as support to another user. Each show message opens it through a handler coroutine that
 * fills the card view, gauge and comment, then reveals it. The action button then dispatches a
 * request or support message built from the fields that handler stored. The object starts
 * inactive, and each handler keeps it at zero alpha for the one frame after activation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using static ZenviRen.UI.Guild.GuildMessage;
using EvtaRel.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Guild
{
    public class CardRequestAndSupportPopup : BasePopup
    {
        #region Messages
        public class Show_RequestCard : MessageBase
        {
            public CardRow CardRow;
        }

        /// <summary>
        /// UserId and ChatIndex are stored and sent back unchanged in the SupportCard message.
        /// </summary>
        public class Show_SupportCard : MessageBase
        {
            public CardRow CardRow;
            public long UserId;
            public long ChatIndex;
        }
        #endregion

        #region Fields
        [SceneObject("./")] private CanvasGroup canvasGroup;
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./ContentsGroup")] private StatusSelector selector;
        [SceneObject("./CARD_Detail")] private CardView cardView;
        [SceneObject("./GaugeBar/Text")] private Text upgradeCountText;
        [SceneObject("./GaugeBar")] private MVProgressBar progressBar;
        [SceneObject("./GaugeBar")] private StatusSelector upgradeGaugeStatus;
        [SceneObject("./Text_Comment")] private Text commentText;
        [SceneObject("./CancelButton")] private Button cancelButton;
        [SceneObject("./RequestButton")] private Button requestButton;
        [SceneObject("./SupportButton")] private Button supportButton;

        /// <summary>
        /// These are set by the show handlers and read by the click handlers, so a click always
        /// acts on the card shown last.
        /// </summary>
        private CardRow cardRow;
        private long userId;
        private long chatIndex;
        #endregion

        #region MonoBehaviours
        protected override void Awake()
        {
            base.Awake();
            // The inline listeners do the same work as OnBackgroundClick and OnCancelClick: close
            // the popup and play the cancel sound.
            this.bgTrigger.AddListener(() => { this.Close(); SoundModule.PlayUISound(UISound.Cancel, this.bgTrigger.gameObject); });
            this.cancelButton.onClick.AddListener(() => { this.Close(); SoundModule.PlayUISound(UISound.Cancel, this.cancelButton.gameObject); });
            this.requestButton.onClick.AddListener(OnRequestClick);
            this.supportButton.onClick.AddListener(OnSupportClick);
            // Starting inactive keeps the popup hidden until a show message arrives.
            this.gameObject.SetActive(false);
        }

        [Handler]
        private IEnumerator OnHandler(Show_RequestCard msg)
        {
            // Zero alpha hides the popup during the one-frame wait, so it appears only after being
            // filled.
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(true);
            yield return null;

            this.selector.Set("Request");
            
            this.cardRow = msg.CardRow;
            var cardData = CardDataRepository.GetCardData(this.cardRow.cardName.RawValue);

            var level = this.cardRow.level;
            var extraPiece = this.cardRow.extra;
            var requireCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);

            // At level 1, both counts rise by one. For example, 2 of 4 displays as 3/5 and fills
            // 0.6 of the gauge.
            if (level == 1)
            {
                extraPiece++;
                requireCount++;
            }
            
            this.cardView.Set(cardData, level);
            var upgradeable = extraPiece >= requireCount;

            // Above one required piece, the gauge shows extra/required. Otherwise, it is full and
            // marked unupgradeable, and the label shows "+N" for a positive count (extra 2 gives
            // "+2") or the bare number otherwise.
            if (requireCount > 1)
            {
                this.upgradeGaugeStatus.Set(upgradeable == false ? "UnUpgradeable" : "Upgradeable");
                Localization.FontManager.CheckDefaultFont(this.upgradeCountText).text = string.Format("{0}/{1}", extraPiece, requireCount);
                
                this.progressBar.MaxWidth = 190f;
                this.progressBar.Value = (float)extraPiece / (float)requireCount;
            }
            else
            {
                this.upgradeGaugeStatus.Set("UnUpgradeable");
                Localization.FontManager.CheckDefaultFont(this.upgradeCountText).text = (extraPiece <= 0 ? string.Empty : "+") + extraPiece;
                
                this.progressBar.MaxWidth = 190f;
                this.progressBar.Value = 1f;
            }

            var serverContData =  ServerContantsRepository.Find("GuildCardRequestResetTime");
            // If the GuildCardRequestResetTime constant is absent, the comment shows a reset time
            // of 6.
            var defaultResetTime = serverContData == null ? 6 : serverContData.Value.ToInt(50);
            
            var cardName = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            // The translated card name and reset time fill the request comment template.
            TextTranslatorEx.SetTextTranslator(this.commentText, "Text/Guild/CardRequest", cardName, defaultResetTime);

            this.canvasGroup.alpha = 1f;
            this.Open();
        }

        [Handler]
        private IEnumerator OnHandler(Show_SupportCard msg)
        {
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(true);
            yield return null;
            
            this.selector.Set("Support");
            
            this.cardRow = msg.CardRow;
            this.userId = msg.UserId;
            this.chatIndex = msg.ChatIndex;
            
            var cardData = CardDataRepository.GetCardData(this.cardRow.cardName.RawValue);

            var level = this.cardRow.level;
            var extraPiece = this.cardRow.extra;
            var requireCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);
            this.cardView.Set(cardData, this.cardRow.level);
            // The gauge rules match the request handler but without the level-1 adjustment, so a
            // level-1 card at 2 of 4 shows 2/4.
            var upgradeable = extraPiece >= requireCount;

            if (requireCount > 1)
            {
                this.upgradeGaugeStatus.Set(upgradeable == false ? "UnUpgradeable" : "Upgradeable");
                Localization.FontManager.CheckDefaultFont(this.upgradeCountText).text = string.Format("{0}/{1}", extraPiece, requireCount);
                
                this.progressBar.MaxWidth = 190f;
                this.progressBar.Value = (float)extraPiece / (float)requireCount;
            }
            else
            {
                this.upgradeGaugeStatus.Set("UnUpgradeable");
                Localization.FontManager.CheckDefaultFont(this.upgradeCountText).text = (extraPiece <= 0 ? string.Empty : "+") + extraPiece;
                
                this.progressBar.MaxWidth = 190f;
                this.progressBar.Value = 1f;
            }
            
            var cardName = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            // The support comment takes only the translated card name.
            TextTranslatorEx.SetTextTranslator(this.commentText, "Text/Guild/CardSupport", cardName);

            this.canvasGroup.alpha = 1f;
            this.Open();
        }
        #endregion

        #region Public Methods
        #endregion

        #region Event Handlers
        private void OnBackgroundClick()
        {
            this.Close();
            SoundModule.PlayUISound(UISound.Cancel, this.bgTrigger.gameObject);
        }

        private void OnCancelClick()
        {
            this.Close();
            SoundModule.PlayUISound(UISound.Cancel, this.cancelButton.gameObject);
        }

        private void OnRequestClick()
        {
            var message = new RequestCard();
            message.CardRow = this.cardRow;
            // Besides closing this popup, a request also hides the request list popup.
            message.Dispatch(null);

            new RequestCardListPopup.Hide().Dispatch(null);
            
            this.Close();
            SoundModule.PlayUISound(UISound.Confirm, this.requestButton.gameObject);
        }
        
        private void OnSupportClick()
        {
            var message = new SupportCard();
            message.UserID = this.userId;
            message.ChatIndex = this.chatIndex;
            // Only the card name is sent from the stored row, with the user and chat index from
            // the show message.
            message.CardName = this.cardRow.cardName.RawValue;
            message.Dispatch(null);

            this.Close();
            SoundModule.PlayUISound(UISound.Confirm, this.supportButton.gameObject);
        }
        #endregion
    }
}
