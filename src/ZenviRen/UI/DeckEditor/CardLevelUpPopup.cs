/*
 * Popup that previews a card's next level and its cost before the upgrade is requested, and
 * Initialize must run before it is used. Initialize stores the card, shows the gold and particle
 * balances, and compares the gold price and the copies (extra) needed with what the player has. It
 * also works out the particle cost of any shortfall, enables the upgrade button when gold and
 * either copies or particles suffice, and opens the popup. Pressing upgrade sends a
 * RequestCardLevelUp message to CardLevelUpModule and closes the popup.
 */
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using IxmeZa;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;


namespace ZenviRen.UI.DeckEditor
{
    public class CardLevelUpPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Bg_Money/ParticleIcon")]
        private StateSelector_V3 haveParticleSelector;

        [SceneObject("./Bg_Money/ParticleCountText")]
        private Text haveParticleCountText;

        [SceneObject("./Bg_Money/GoldCountText")]
        private Text haveGoldCountText;


        [SceneObject("./CARD_Detail_Before")]
        private GraphicRenderTexture beforeCard;

        [SceneObject("./CARD_Detail_After")]
        private CardViewLayout afterCard;


        [SceneObject("./PriceGroup/Icon_Particle")]
        private StateSelector_V3 priceParticleSelector;

        [SceneObject("./PriceGroup/Text_Particle")]
        private Text priceParticleText;

        [SceneObject("./PriceGroup/Text_Gold")]
        private Text priceGoldText;
        

        [SceneObject("./UpgradeGauge")]
        private MVProgressBar progressBar;

        [SceneObject("./UpgradeGauge")]
        private StatusSelector upgradeGaugeStatus;

        [SceneObject("./UpgradeGauge/Text")]
        private Text upgradeCountText;


        [SceneObject("./UpgradeButton")]
        private Button upgradeButton;


        /// <summary>
        /// Set by Initialize and read by the upgrade button when it is pressed.
        /// </summary>
        private ZenviRen.DeckEditor.CardElement cardElement;


        protected override void Awake()
        {
            base.Awake();

            // Closing from the background also switches from the waiting loop started in
            // Initialize back to the menu playlist.
            bgTrigger.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
                SoundModule.ReturnToMenuPlaylist(true);
            });

            upgradeButton.onClick.AddListener(() =>
            {
                var msg = new CardLevelUpModule.RequestCardLevelUp();
                msg.CardName = cardElement.CardData.name;
                msg.Level = cardElement.Level;
                msg.Dispatch();

                // Disabled right after the dispatch so a second press cannot send another request
                // before the popup closes.
                upgradeButton.interactable = false;
                SoundModule.PlayUISound(UISound.Confirm, upgradeButton.onClick);

                this.Close();
            });
        }

        public void Initialize(ZenviRen.DeckEditor.CardElement card)
        {
            var goldQuery = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
            // The query's result is not checked here; Money is used as it stands.
            goldQuery.Query();
            var haveGoldCount = goldQuery.Money;
            FontManager.CheckDefaultFont(haveGoldCountText).text = ValueTextUpdater.GetLocaleValue(haveGoldCount);

            
            cardElement = card;
            var cardData = cardElement.CardData;
            var level = cardElement.Level;

            // RenderNow runs between the two Set calls, so anything it captures is taken while the
            // layout still shows the current level. The layout then moves to level + 1.
            afterCard.Set(cardData, level, 0);
            beforeCard.RenderNow();
            afterCard.Set(cardData, level + 1, 0);
            

            /////////////////
            // Card It Self
            /////////////////
            bool goldEnogth = false;

            if (haveGoldCount >= cardElement.NextLevelUpGold)
            {
                goldEnogth = true;
                priceGoldText.color = Color.white;
            }
            else
            {
                priceGoldText.color = Color.red;
            }
            FontManager.CheckDefaultFont(priceGoldText).text = cardElement.NextLevelUpGold.ToString();

            /////////////////
            // Card Exp
            /////////////////
            bool upgradable = false;
            // At level 1 both the owned count and the needed count are raised by one. Example:
            // level 1, Extra 2 and NextLevelUpCount 3 show 3/4.
            int haveExtra = cardElement.Level != 1 ? cardElement.Extra : cardElement.Extra + 1;
            int needToUpgradeExtraCount = cardElement.Level != 1 ? cardElement.NextLevelUpCount : cardElement.NextLevelUpCount + 1;

            // A needed count of 1 or less takes the else branch, where the gauge shows "+" with
            // the owned count and upgradable stays false.
            if (needToUpgradeExtraCount > 1)
            {
                upgradable = haveExtra >= needToUpgradeExtraCount;
                upgradeGaugeStatus.Set(upgradable == false ? "UnUpgradeable" : "Upgradeable");
                FontManager.CheckDefaultFont(upgradeCountText).text = $"{haveExtra}/{needToUpgradeExtraCount}";
                progressBar.Value = (float)haveExtra / needToUpgradeExtraCount;

                // The particle price is shown only while the owned copies fall short.
                priceParticleText.SetActive(haveExtra < needToUpgradeExtraCount);
            }
            else
            {
                // 더이상 강화 불가
                upgradeGaugeStatus.Set("UnUpgradeable");
                FontManager.CheckDefaultFont(upgradeCountText).text = "+" + haveExtra;
                progressBar.Value = 1.0f;

                priceParticleText.SetActive(true);
            }

            /////////////////
            // Particle
            /////////////////
            var rarityData = CardRarityDataRepository.Data[card.CardData.rarity];

            var haveParticleQuery = new MoneyModule.GetMoneyQuery(rarityData.ParticleName);
            // A failed particle query is logged, and the popup goes on with whatever Money holds.
            if (haveParticleQuery.Query() == false)
            {
                Trace.Error("Invalid Money Type - Particle");
            }
            var haveParticleCount = haveParticleQuery.Money;
            FontManager.CheckDefaultFont(haveParticleCountText).text = ValueTextUpdater.GetLocaleValue(haveParticleCount);
            haveParticleSelector.Set(rarityData.ParticleName);


            bool useParticle = false;
            if (upgradable == false)
            {
                // Example: 4 needed, 3 owned and a ratio of 5 give a particle price of 5.
                var necessaryCount = needToUpgradeExtraCount - haveExtra;
                var neccessaryParticleCount = necessaryCount * rarityData.RatioOfExtraToParticle;
                FontManager.CheckDefaultFont(priceParticleText).text = neccessaryParticleCount.ToString();
                priceParticleSelector.Set(rarityData.ParticleName);

                if (haveParticleCount >= neccessaryParticleCount)
                {
                    useParticle = true;
                    priceParticleText.color = Color.white;
                }
                else
                {
                    priceParticleText.color = Color.red;
                }
            }

            // Gold is always required, and either copies or particles must cover the rest.
            upgradeButton.interactable = goldEnogth && (upgradable || useParticle);

            // Plays while the popup waits; the background-close handler switches back to the menu
            // playlist.
            SoundModule.PlayPlaylistSimple(Playlist.CardUpgradeWaitingLoop);

            this.Open();
        }
    }
}
