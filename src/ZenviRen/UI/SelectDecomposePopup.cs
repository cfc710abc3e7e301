/*
 * Lets the player choose how many copies of one card to decompose into its rarity's particle
 * currency. Initialize stores the card and its maximum count and looks up rarity data. It checks
 * whether the card is a renewal card, shows the player's current particle amount, and builds the
 * card preview and reward slot before opening. The input field, minus and plus buttons all go
 * through OnChangeCount, which clamps the count and updates the reward preview. Confirm closes the
 * popup and dispatches DecomposeCard with the chosen count.
 */
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    // 카드 분해에서 사용하는 팝업
    public class SelectDecomposePopup : BasePopup
    {
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;

        [SceneObject("./MoneyIcon")]                   private StateSelector_V3 moneyIcon;
        [SceneObject("./MoneyGroup/Value")]             private Text moneyValue;

        [SceneObject("./CardViewPos")]      private Transform cardViewPos;
        [SceneObject("./Card_Count")]       private Text cardCountText;

        [SceneObject("./Rewards")]             private Transform content;

        [SceneObject("./InputField")]       private InputField inputField;
        [SceneObject("./Button_Minus")]     private Button minusButton;
        [SceneObject("./Button_Plus")]      private Button plusButton;

        [SceneObject("./Button_Cancel")]    private Button cancelButton;
        [SceneObject("./Button_OK")]        private Button confirmButton;

        private RewardSlot_V2 rewardSlot;
        private CardRarityData cardRarityData;
        private CardName cardName;
        private int cardCount;
        private int currentCount;
        /// <summary>
        /// Decides the per-copy particle rate used in OnChangeCount.
        /// </summary>
        private bool isRenewal;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });

            inputField.onEndEdit.AddListener((string text) =>
            {
                // Text that does not parse becomes -1, which OnChangeCount raises to 1.
                OnChangeCount(text.ToInt(-1));
            });

            minusButton.onClick.AddListener(() =>
            {
                // The counter is stepped first and clamped afterwards, e.g. at 1 it becomes 0 and
                // is set back to 1.
                OnChangeCount(--currentCount);
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });

            plusButton.onClick.AddListener(() =>
            {
                OnChangeCount(++currentCount);
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });

            cancelButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, cancelButton);
            });

            confirmButton.onClick.AddListener(OnClickConfirmButton);
        }

        public void Initialize(CardName cardName, int level, int cardCount)
        {
            this.cardName  = cardName;
            this.cardCount = cardCount;
            // The rarity row comes from the card's own data, so the currency and rates follow the
            // card's rarity.
            cardRarityData = CardRarityDataRepository.Data[CardDataRepository.GetCardData(cardName.RawValue).rarity];

            CardRenewalModule.IsRenewal isReworkCard = new CardRenewalModule.IsRenewal(cardName.RawValue);
            isRenewal = isReworkCard.Query();

            moneyIcon.Set(cardRarityData.ParticleName);

            var getMoneyQuery = new MoneyModule.GetMoneyQuery(cardRarityData.ParticleName);
            getMoneyQuery.Query();
            moneyValue.text = getMoneyQuery.Money.ToString();

            var cardView = Instantiate(BundleResources.Load<CardView>(UIPrefabPath.CARD_Hand_RT), cardViewPos);
            cardView.transform.localPosition = Vector3.zero;
            cardView.transform.localScale    = Vector3.one;
            cardView.Set(CardDataRepository.GetCardData(this.cardName.RawValue), level, 0);

            var detailCardPointer = cardView.GetComponent<ShowDetailCardPointerHandler>();
            // The pointer handler is turned off so the preview card does not react as a
            // detail-card pointer target.
            detailCardPointer.enabled = false;

            cardCountText.CheckDefaultFont().text = $"+{cardCount}";

            // OnChangeCount writes to rewardSlot and reads cardRarityData, so both must be set
            // here before the first count change.
            rewardSlot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), content);

            // The popup starts at the maximum count.
            OnChangeCount(cardCount);
            Open();
        }

        private void OnChangeCount(int count)
        {
            currentCount = count;

            // Keeps the count between 1 and cardCount. The lower bound is checked first, so a
            // cardCount of 0 still leaves 1.
            if (currentCount < 1)
            {
                currentCount = 1;
            }
            else if (currentCount > cardCount)
            {
                currentCount = cardCount;
            }

            inputField.text             = currentCount.ToString();
            minusButton.interactable    = currentCount > 1;
            plusButton.interactable     = currentCount < cardCount;

            // Renewal cards use ParticleExchange and others MaxLevelExtraParticleExchange; e.g. 4
            // copies at a rate of 5 show 20.
            int unitCost = isRenewal ? cardRarityData.ParticleExchange : cardRarityData.MaxLevelExtraParticleExchange;
            rewardSlot.SetData("Money", cardRarityData.ParticleName, currentCount * unitCost);
        }

        private void OnClickConfirmButton()
        {
            QuickClose();
            SoundModule.PlayUISound(UISound.Confirm, confirmButton);

            var decompose      = new DecomposeCard();
            decompose.CardName = cardName;
            // The field holds the clamped count written by OnChangeCount. Empty text falls back to
            // cardCount, and text that does not parse becomes 1.
            decompose.Count    = !inputField.text.IsNullOrEmpty() ? inputField.text.ToInt(1) : cardCount;
            decompose.Dispatch();
        }

        /// <summary>
        /// 카드 분해 이벤트
        /// </summary>
        public class DecomposeCard : MessageBase
        {
            public CardName CardName { get; set; }
            public int Count { get; set; }
        }
    }
}
