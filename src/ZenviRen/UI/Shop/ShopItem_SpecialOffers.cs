/*
 * Renders a special-offer bundle slot: a title, up to three product rows, optional comment text
 * for two named bundles, and a countdown to the shop's next daily reset. Awake builds ProductView
 * wrappers from the first three children of productGroup and hides them. SetData then fills the
 * rows, either with a single icon for the named bundles or one row per product. SetData also sets
 * nextDay according to the selling type, and Update reads nextDay every frame to show or hide the
 * remaining time. GetProductNameText supplies each row's display name.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using Melvezo;
using IxmeZa;
using SELRINOR.Network;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace ZenviRen.UI.Shop
{
    public class ShopItem_SpecialOffers : BaseShopItem
    {
        /// <summary>
        /// Caches one product row's components so SetData can fill rows without searching the
        /// hierarchy again.
        /// </summary>
        public class ProductView
        {
            public GameObject Root;
            public Image IconImage;
            public Text NameText;
            public Text CountText;
            public Text BonusText;
        }

        /// <summary>
        /// Number of rows built in Awake; productGroup needs at least this many children.
        /// </summary>
        readonly int ITEM_MAX_COUNT = 3;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./ProductGroup")]
        Transform productGroup;

        [SceneObject("./Text_RemainingTime")]
        Text remainTimeText;

        [SceneObject("./Text_MainComment")]
        Text mainComment;

        [SceneObject("./Text_SubComment")]
        Text subComment;

        DateTime? nextDay = null;
        List<ProductView> productViewList = new List<ProductView>();

        public ShopItem_SpecialOffers()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            for (var i = 0 ; i < ITEM_MAX_COUNT ; ++i)
            {
                // The icon and name are looked up with Find, while the count and bonus texts use
                // FindChildByName.
                var item = productGroup.GetChild(i);
                
                ProductView productView = new ProductView()
                {
                    Root = item.gameObject,
                    IconImage = item.Find("ItemIcon").GetComponent<Image>(),
                    NameText = item.Find("Text_ProductName").GetComponent<Text>(),
                    CountText = item.FindChildByName("Text_Bundle").GetComponent<Text>(),
                    BonusText = item.FindChildByName("Text_Bonus").GetComponent<Text>()
                };
                productViewList.Add(productView);
            }

            foreach (var productView in productViewList)
            {
                // All rows start hidden until SetData decides which ones to show.
                productView.Root.SetActive(false);
            }
        }

        void Update()
        {
            var timeString = string.Empty;
            if (nextDay != null)
            {
                var next = nextDay.Value;
                var now = DateTime.UtcNow;
                if (next >= now)
                {
                    var remain = next - now;
                    // For example, 30m left has a zero hours component, so only the minutes format
                    // is used.
                    if (remain.Hours > 0)
                    {
                        var textWithFormat = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountHHMM/C6E8B0BD");
                        timeString = string.Format(textWithFormat, remain.Hours, remain.Minutes);
                    }
                    else
                    {
                        var textWithFormat = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountMM/51654A7A");
                        timeString = string.Format(textWithFormat, remain.Minutes);
                    }
                }
            }

            if (!timeString.IsNullOrEmpty())
            {
                remainTimeText.CheckDefaultFont().text = timeString;
                remainTimeText.CheckDefaultFont().SetActive(true);
            }
            else
            {
                remainTimeText.CheckDefaultFont().SetActive(false);
            }
        }

        public override void SetData(ShopItemUIData data)
        {
            // 공통
            base.SetData(data);
            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            //maincomment, sub comment
            bool isNewBundle = data.ShopItemData.Name == "LevelUpBundle" || data.ShopItemData.Name == "NewcomerBundle";
            // Only these two exact names count as new bundles. Their description goes in the main
            // comment; the sub comment gets its text but stays hidden.
            if (isNewBundle)
            {
                mainComment.SetActive(true);
                subComment.SetActive(false);

                TextTranslatorEx.SetTextTranslator(mainComment, data.ShopItemData.DescriptionKey);
                TextTranslatorEx.SetTextTranslator(subComment, data.ShopItemData.SubTextKey);
            }
            else
            {
                mainComment.SetActive(false);
                subComment.SetActive(false);
            }

            // Fixed, Random and Periodic items count down to one day after the shop's startDate in
            // the account's timezone. Once clears the countdown, and any other selling type leaves
            // nextDay as it was.
            switch (data.ShopItemData.SellingType)
            {
                case SellingType.Fixed:
                case SellingType.Random:
                case SellingType.Periodic:
                    {
                        var userDataModule = GameSystem.FindModule<ServerDataModule>();
                        var shop = userDataModule.User.Shop.ReadByKey(data.ShopItemData.ShopName);
                        var offset = userDataModule.User.Account.TryRead().timezoneOffset;
                        nextDay = (shop.startDate.ToTimestamp(offset) + TimeSpan.FromDays(1)).ToDateTime(Timezone.UTC);
                    }
                    break;
                case SellingType.Once:
                    // 마감 시간 표시 없음
                    nextDay = null;
                    remainTimeText.SetActive(false);
                    break;
            }

            // 렌더
            if (isNewBundle)
            {
                // These bundles use a single view with the first product's icon and no name. Its
                // count text is cleared and its bonus text hidden.
                for (var i = 1 ; i < productViewList.Count ; ++i)
                    productViewList[i].Root.SetActive(false);
                productViewList[0].CountText.CheckDefaultFont().text = string.Empty;
                productViewList[0].BonusText.SetActive(false);
                productViewList[0].Root.SetActive(true);
                productViewList[0].IconImage.sprite = IxmeZa.BundleResources.Load<Sprite>(data.ShopItemData.GetFirst().Image);
                productViewList[0].NameText.SetActive(!isNewBundle);
            }
            else
            {
                // Row i shows product i, so products beyond the third are never shown. Money
                // products leave their row hidden, which can leave gaps between visible rows.
                var products = data.ShopItemData.ProductDatas;
                for (var i = 0 ; i < productViewList.Count ; ++i)
                {
                    var productView = productViewList[i];
                    productView.Root.SetActive(false);

                    // num of product is less than num of productView
                    if (i >= products.Count)
                        continue;

                    // money type is invisible
                    if (products[i].Type == ProductType.Money)
                        continue;

                    var productType = products[i].Type;
                    var productNameText = GetProductNameText(productType, products[i].Name);
                    var productImageName = products[i].Image;

                    productView.Root.SetActive(true);
                    productView.IconImage.sprite = IxmeZa.BundleResources.Load<Sprite>(productImageName);
                    productView.NameText.CheckDefaultFont().text = productNameText;

                    productView.CountText.CheckDefaultFont().text = string.Format("x{0}", products[i].Count);
                    productView.BonusText.SetActive(false);

                    // A Cash product looks for a Money product whose name is contained in the cash
                    // product's name, and treats that count as bonus. For example, cash 500 with a
                    // matched bonus of 50 shows "x500" and "+ <Bonus> 50" when IsJapan and bonus >
                    // 0, and "x550" otherwise.
                    if (products[i].Type == ProductType.Cash)
                    {
                        var isJapan = ShopHelper.IsJapan();
                        // Find returns the first match, or null when none matches, in which case
                        // the bonus is 0.
                        var bonusProduct = products.Find(product =>
                        {
                            var isMatched = product.Type == ProductType.Money && products[i].Name.Contains(product.Name);
                            return isMatched;
                        });

                        var amount = products[i].Count;
                        var bonusAmount = bonusProduct == null ? 0 : bonusProduct.Count;
                        if (isJapan && bonusAmount > 0)
                            
                        {
                            productView.CountText.CheckDefaultFont().text = string.Format("x{0}", products[i].Count);
                            productView.BonusText.SetActive(true);
                            productView.BonusText.CheckDefaultFont().text = string.Format("+ {0} {1}",
                            LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus"), bonusAmount);
                        }
                        else
                        {
                            productView.CountText.CheckDefaultFont().text = string.Format("x{0}",amount + bonusAmount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 상품 현지화
        /// </summary>
        public string GetProductNameText(ProductType productType, string productName)
        {
            // RandomBox names are translated through the shop item's display key, and Money names
            // through "Text/Reward/<name>". Cash names map to Gem or Gold text, and every other
            // type returns the raw name.
            switch (productType)
            {
                case ProductType.RandomBox:
                    return LocalizationDataRepository.TranslateText(ShopItemDataRepository.Get(productName).DisplayNameKey);

                case ProductType.Money:
                    return LocalizationDataRepository.TranslateText(string.Format("Text/Reward/{0}", productName));

                case ProductType.Cash:
                    {
                        // Gem is checked first, so a name containing both "Gem" and "Gold" shows
                        // Gem text.
                        if (productName.Contains("Gem"))
                        {
                            return LocalizationDataRepository.TranslateText("Text/Reward/Gem");
                        }
                        else if (productName.Contains("Gold"))
                        {
                            return LocalizationDataRepository.TranslateText("Text/Reward/Gold");
                        }

                        // Money Excluded
                        return productName;
                    }
                default:
                    return productName;
            }
        }
    }
}
