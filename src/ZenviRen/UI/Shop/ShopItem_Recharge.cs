/*
 * Shows a currency recharge product: its icon and name, its amount, and an optional countdown
 * until the item can be taken again. SetData loads the first product's icon and count. Depending
 * on ShopHelper.IsJapan(), it either folds a second product's count into the amount or shows that
 * count on a separate bonus line. For TimeBonus items, SetData chooses a selector state and may
 * store freeTimeNext. Update reads freeTimeNext every frame to redraw the countdown text, and
 * clears it once the moment has passed.
 */
#region

using System;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using SELRINOR.Network;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace ZenviRen.UI.Shop
{
    public class ShopItem_Recharge : BaseShopItem
    {
        [SceneObject("./")]
        StateSelector_V3 selector;

        [SceneObject("./ItemIcon")]
        Image icon;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./Text_Amount")]
        Text amountText;

        [SceneObject("./Text_AmountBonusItem")]
        Text amountBonusText;

        [SceneObject("./Text_FreePurchaseCount")]
        Text freePurchaseText;

        /// <summary>
        /// Null means no countdown. Only SetData's RemainTimeOn branch sets it, and Update sets it
        /// back to null after the deadline.
        /// </summary>
        Timestamp? freeTimeNext = null;
        /// <summary>
        /// Localization key whose translation is a format string; its {0} receives the formatted
        /// countdown.
        /// </summary>
        readonly string FreePurchaseTime = "Text/Shop/FreeGold";

        public ShopItem_Recharge()
        {

        }

        void Update()
        {
            if (freeTimeNext != null)
            {
                var next = freeTimeNext.Value;
                var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                // When now equals the deadline exactly, the countdown still draws once as 00:00.
                if (now <= next)
                {
                    var remain = next - now;
                    string result;
                    // Only the hours component is checked. For example, 1h 5m 9s left gives
                    // "01:05:09", while 4m 7s left drops the hours and gives "04:07".
                    if (remain.Hours > 0)
                    {
                        result = string.Format("{0:d2}:{1:d2}:{2:d2}", remain.Hours, remain.Minutes, remain.Seconds);
                    }
                    else
                    {
                        result = string.Format("{0:d2}:{1:d2}", remain.Minutes, remain.Seconds);
                    }

                   string textWithFormat = LocalizationDataRepository.TranslateText(FreePurchaseTime);
                    freePurchaseText.CheckDefaultFont().text = string.Format(textWithFormat, result);
                }
                else
                {
                    // Stops the countdown; the text keeps the last value written and is not
                    // cleared here.
                    freeTimeNext = null;
                }
            }
        }

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            var product = data.ShopItemData.GetFirst();
            var shopData = data.ShopItemData;
            var sprite = IxmeZa.BundleResources.Load<Sprite>(product.Image);
            icon.sprite = sprite;
            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            var isJapan = ShopHelper.IsJapan();

            // Outside the IsJapan case, a second product is shown as part of one total with no
            // bonus line. For example, counts of 100 and 20 show "120".
            if (!isJapan)
            {
                var amount = product.Count;
                // A second product is used only when there are exactly two product entries; with
                // one, or with three or more, only the first count is shown.
                var secondProduct = data.ShopItemData.ProductDatas.Count == 2 ?
                    data.ShopItemData.ProductDatas[1] : null;
                if (secondProduct != null)
                {
                    amount += secondProduct.Count;
                }

                amountText.CheckDefaultFont().text = amount.ToString();
                amountBonusText.gameObject.SetActive(false);
            }
            else
            {
                amountText.CheckDefaultFont().text = product.Count.ToString();
                var secondProduct =  data.ShopItemData.ProductDatas.Count == 2 ?
                     data.ShopItemData.ProductDatas[1] : null;
                // The bonus line appears only for a positive second count. For example, 100 and 20
                // show "100" and "+<Bonus> 20".
                if (secondProduct != null && secondProduct.Count > 0)
                {
                    amountBonusText.gameObject.SetActive(true);
                    amountBonusText.CheckDefaultFont().text = "+" + LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus") + " " + secondProduct.Count.ToString();
                }
                else
                {
                    amountBonusText.gameObject.SetActive(false);
                }
            }

            // Only TimeBonus items with a non-empty ShopItemData can show the countdown state;
            // every other item forces RemainTimeOff.
            if (data.ShopItemData.SellingType == SellingType.TimeBonus && shopData.Count > 0)
            {
                var remainCount = data.ShopItem.availableCount;
                // Uses RemainTimeOff when the item still has availableCount left and
                // data.TimeBonus is set. Otherwise it switches to RemainTimeOn and starts the
                // countdown toward nextAvailableTime.
                if (remainCount > 0 && data.TimeBonus)
                {
                    selector.Set("RemainTimeOff");
                }
                else
                {
                    selector.Set("RemainTimeOn");
                    freeTimeNext = data.ShopItem.nextAvailableTime;
                }
            }
            else
            {
                selector.Set("RemainTimeOff");
            }
        }
    }
}
