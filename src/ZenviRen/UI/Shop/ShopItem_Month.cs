/*
 * Shows a single-product shop slot with an icon, a name and a description, all taken from the
 * item's first product and keys. On click it runs the shop refresh query, stops if that fails, and
 * otherwise opens a detail popup chosen by the first product's type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
    public class ShopItem_Month : BaseShopItem
    {
        [SceneObject("./ItemIcon")]
        private Image icon;

        [SceneObject("./Text_ProductName")]
        private Text nameText;

        [SceneObject("./Text_ProductComment")]
        private Text descriptionText;

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            icon.sprite = BundleResources.Load<Sprite>(data.ShopItemData.GetFirst().Image);
            nameText.SetTextTranslator(data.ShopItemData.DisplayNameKey);
            descriptionText.SetTextTranslator(data.ShopItemData.DescriptionKey);
        }

        protected override void OnClick()
        {
            var queryRefresh = new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName);
            if (queryRefresh.Query() == false)
                return;

            var productData = data.ShopItemData.GetFirst();

            var productType = productData.Type;
            // Only Deck and Subscription products open a popup. For any other type, a click only
            // triggers the refresh query.
            switch (productType)
            {
                case ProductType.Deck:
                    {
                        // The deck popup also receives the product's name as the deck name.
                        var message = new ShopMessage.ShowShopDeckDetailPopup
                        {
                            Data = data,
                            DeckName = productData.Name,
                        };
                        message.Dispatch();
                    }
                    break;
                case ProductType.Subscription:
                    {
                        var message = new ShopMessage.ShowSubscriptionDetailPopup
                        {
                            Data = data,
                        };

                        message.Dispatch();
                    }
                    break;
            }
        }
    }
}
