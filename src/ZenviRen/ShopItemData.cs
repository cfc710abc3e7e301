using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using ZenviRen.UI;

namespace ZenviRen
{
    /// <summary>
    /// An item of a shop: where and in which order it is shown, its texts, its price (ShopPrice of
    /// the money ShopPriceType, "None" for a free item; a store product ToyProductId with its local
    /// price text when bought for real money), how it is sold and the products it gives. It is on
    /// sale from StartDate to EndDate (UTC).
    /// </summary>
    public class ShopItemData
    {
        public string Name;
        public string ShopName;
        public int DisplayOrder;
        public string DisplayNameKey;
        public string DescriptionKey;
        public string SubTextKey;
        public int? ShopPrice;
        public string ShopPriceType;
        public string ToyProductId;
        public string ToyLocalPrice;
        public Protocol.SellingType SellingType;
        /// <summary>
        /// For a time bonus item, how many free purchases it allows.
        /// </summary>
        public int Count;
        public DateTime StartDate = DateTime.MinValue;
        public DateTime EndDate = DateTime.MaxValue;
        /// <summary>
        /// The page of the box's odds for Japan, when it has one of its own.
        /// </summary>
        public string JapanProbability;
        /// <summary>
        /// The item that must leave the shop before this one is shown, when it has one.
        /// </summary>
        public string Prerequisite;
        /// <summary>
        /// How many of the products are a bonus on top of the usual ones.
        /// </summary>
        public int BonusItemCount;
        public List<ProductData> ProductDatas = new List<ProductData>();

        public ProductData GetFirst()
        {
            return ProductDatas.FirstOrDefault();
        }

        /// <summary>
        /// A sale for real money, which Japan's commercial transactions act covers.
        /// </summary>
        public bool SpecifiedCommercialLaw()
        {
            return !ToyProductId.IsNullOrEmpty();
        }

        /// <summary>
        /// A sale of the paid currency (gems) for real money, which Japan's payment services act
        /// covers.
        /// </summary>
        public bool FundSettlementLaw()
        {
            return SpecifiedCommercialLaw() && ProductDatas.Any(x => x.Type == ProductType.Money && x.Name == MoneyType.Gem.RawValue);
        }
    }
}
