/*
 * Popup for buying a stage ticket with a given currency. Initialize stores the stage and currency,
 * shows the player's balance beside the price, and enables Buy only when the balance covers the
 * price, then opens the popup. Buy dispatches PuhrchaseTicket for the stored stage and closes at
 * once. Shop opens the recharge shop for that currency, and a tap on the background closes the
 * popup.
 */
using ZenviRen.Sound;
using EvtaRel;
using static ZenviRen.MoneyModule;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static MVStateModule;

namespace ZenviRen
{
    namespace UI
    {
        public class StageTicketPurchasePopup : BasePopup
        {
            public class PuhrchaseTicket : MessageBase
            {
                public int StageID;
            }

            [SceneObject("./Background")]
            BackgroundTrigger bgTrigger;

            [SceneObject("./MoneyGroup/MoneyIcon")]
            StateSelector.StateSelector_V3 moneyIcon;

            [SceneObject("./MoneyGroup/ValueText")]
            Text moneyText;

            [SceneObject("./BuyButtonGroup/2/MoneyIcon")]
            StateSelector.StateSelector_V3 priceIcon;

            [SceneObject("./BuyButtonGroup/2/PriceText")]
            Text priceText;

            [SceneObject("./ShopButton")]
            Button shopButton;

            [SceneObject("./BuyButton")]
            Button buyButton;

            private int stageID;

            private MoneyType moneyType;

            protected override void Awake()
            {
                base.Awake();

                bgTrigger.AddListener(() =>
                {
                    SoundModule.PlayUISound(UISound.Click, bgTrigger.gameObject);
                    Close();
                });

                shopButton.onClick.AddListener(() =>
                {
                    SoundModule.PlayUISound(UISound.Click, shopButton.gameObject);

                    // Gem maps to the gem recharge shop; every other currency maps to gold
                    // recharge.
                    var shopType = MoneyType.Gem == moneyType ? ShopType.GemRecharge : ShopType.GoldRecharge;

                    new SwitchToShop { ShopType = shopType }.Dispatch();
                });

                buyButton.onClick.AddListener(() =>
                {
                    SoundModule.PlayUISound(UISound.Click, shopButton.gameObject);

                    new PuhrchaseTicket { StageID = stageID } .Dispatch();

                    QuickClose();
                });
            }

            public void Initialize(int stageID, MoneyType moneyType, int price)
            {
                this.stageID = stageID;
                this.moneyType = moneyType;

                var moneyQuery = new GetMoneyQuery(moneyType.RawValue);
                // When the balance query fails, the balance counts as 0, so Buy stays disabled
                // unless the price is 0 or less.
                var money = moneyQuery.Query() ? moneyQuery.Money : 0;
                moneyIcon.Set(moneyType.RawValue);
                moneyText.text = money.ToString();

                priceIcon.Set(moneyType.RawValue);
                priceText.text = price.ToString();

                // Example: a balance of 150 against a price of 200 leaves Buy disabled; 200
                // against 200 enables it.
                buyButton.interactable = (money >= price);

                Open();
            }
        }
    }
}
