/*
 * Shows a plain shop slot from the item's first product only: its icon, the item's translated
 * display name, and the product count as the amount.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
    public class ShopItem_Normal : BaseShopItem
    {
        [SceneObject("./ItemIcon")]
        private Image icon;

        [SceneObject("./Text_ProductName")]
        private Text nameText;

        [SceneObject("./Text_Amount")]
        private Text amountText;

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            var productdata = data.ShopItemData.GetFirst();
            icon.sprite = BundleResources.Load<Sprite>(productdata.Image);
            nameText.SetTextTranslator(data.ShopItemData.DisplayNameKey);
            // The count is written as plain digits, so a count of 1500 shows "1500".
            FontManager.CheckDefaultFont(amountText).text = productdata.Count.ToString();
        }
    } // class ShopItem_Normal
} // namespace ZenviRen.UI.Shop
