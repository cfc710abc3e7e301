/*
 * Plain data shapes for reward tables. RewardRawData holds a table row as flat fields, with two
 * reward slots that carry a rate and two basic reward slots that do not. RewardData groups
 * experience, money entries, rated product entries and fallback products into lists.
 * RewardProductData pairs a ProductData with a rate, and RewardBoosterPackData pairs a pack key
 * with a rate. No constructor here validates or converts values; each one just stores its
 * arguments.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 報酬テーブルマスター　生の値
	/// </summary>
	public class RewardRawData
	{
		public int RewardExp;
		public int RewardGold;
		public int RewardGem;
		public MoneyType MoneyType;
		/// <summary>
		/// Nullable, so a row may leave the point reward unset; the pick count below is nullable in
		/// the same way.
		/// </summary>
		public int? RewardPoint;
		public int? RewardPickCount;
		/// <summary>
		/// First reward slot: type, name, optional count and optional rate. The second slot below
		/// has the same four fields.
		/// </summary>
		public ProductType RewardType1;
		public string RewardName1;
		public int? RewardCount1;
		public double? RewardRate1;
		public ProductType RewardType2;
		public string RewardName2;
		public int? RewardCount2;
		public double? RewardRate2;
		/// <summary>
		/// The basic reward slots carry a type, a name and an optional count but no rate, unlike
		/// the two slots above.
		/// </summary>
		public ProductType BasicRewardType1;
		public string BasicRewardName1;
		public int? BasicRewardCount1;
		public ProductType BasicRewardType2;
		public string BasicRewardName2;
		public int? BasicRewardCount2;
		/// <summary>
		/// Plain int, so unlike the optional counts this value cannot be absent.
		/// </summary>
		public int RewardInstantCompleteTicket;
		public RewardRawData(int RewardExp, int RewardGold, int RewardGem, MoneyType MoneyType, int? RewardPoint, int? RewardPickCount, ProductType RewardType1, string RewardName1, int? RewardCount1, double? RewardRate1, ProductType RewardType2, string RewardName2, int? RewardCount2, double? RewardRate2, ProductType BasicRewardType1, string BasicRewardName1, int? BasicRewardCount1, ProductType BasicRewardType2, string BasicRewardName2, int? BasicRewardCount2, int RewardInstantCompleteTicket)
		{
			this.RewardExp = RewardExp;
			this.RewardGold = RewardGold;
			this.RewardGem = RewardGem;
			this.MoneyType = MoneyType;
			this.RewardPoint = RewardPoint;
			this.RewardPickCount = RewardPickCount;
			this.RewardType1 = RewardType1;
			this.RewardName1 = RewardName1;
			this.RewardCount1 = RewardCount1;
			this.RewardRate1 = RewardRate1;
			this.RewardType2 = RewardType2;
			this.RewardName2 = RewardName2;
			this.RewardCount2 = RewardCount2;
			this.RewardRate2 = RewardRate2;
			this.BasicRewardType1 = BasicRewardType1;
			this.BasicRewardName1 = BasicRewardName1;
			this.BasicRewardCount1 = BasicRewardCount1;
			this.BasicRewardType2 = BasicRewardType2;
			this.BasicRewardName2 = BasicRewardName2;
			this.BasicRewardCount2 = BasicRewardCount2;
			this.RewardInstantCompleteTicket = RewardInstantCompleteTicket;
		}
	}
	/// <summary>
	/// お金の報酬データ
	/// </summary>
	public class RewardMoneyData
	{
		/// <summary>
		/// 配布するお金の種族
		/// </summary>
		public MoneyType Type;
		/// <summary>
		/// お金の量
		/// </summary>
		public int Amount;
		public RewardMoneyData(MoneyType Type, int Amount)
		{
			this.Type = Type;
			this.Amount = Amount;
		}
	}
	/// <summary>
	/// 配布物の個別内容
	/// </summary>
	public class ProductData
	{
		/// <summary>
		/// 配布物の種族
		/// </summary>
		public ProductType Type;
		/// <summary>
		/// 配布物の名称
		/// </summary>
		public string Name;
		/// <summary>
		/// 配布個数（前提）
		/// </summary>
		public int Count;
		public ProductData(ProductType Type, string Name, int Count)
		{
			this.Type = Type;
			this.Name = Name;
			this.Count = Count;
		}
	}
	/// <summary>
	/// 配布物　オブジェクト（そのまま渡せる）
	/// </summary>
	public class RewardProductData
	{
		public ProductData Product;
		/// <summary>
		/// The rate is stored as given, with no range check in the constructor.
		/// </summary>
		public double Rate;
		public RewardProductData(ProductData Product, double Rate)
		{
			this.Product = Product;
			this.Rate = Rate;
		}
	}
	/// <summary>
	/// ブースター配布物　オブジェクト（ストーリーモードを含む）
	/// </summary>
	public class RewardBoosterPackData
	{
		public string PackKey;
		/// <summary>
		/// The rate is stored unchecked here as well, as in RewardProductData.
		/// </summary>
		public double Rate;
		public RewardBoosterPackData(string PackKey, double Rate)
		{
			this.PackKey = PackKey;
			this.Rate = Rate;
		}
	}
	/// <summary>
	/// 報酬テーブル
	/// </summary>
	public class RewardData
	{
		public int RewardExp;
		/// <summary>
		/// A list of money entries, each a MoneyType and an amount, where RewardRawData has fixed
		/// gold and gem fields plus one MoneyType.
		/// </summary>
		public List<RewardMoneyData> RewardMoney;
		/// <summary>
		/// Non-nullable here, whereas RewardRawData.RewardPickCount is nullable.
		/// </summary>
		public int RewardPickCount;
		public List<RewardProductData> RewardProducts;
		/// <summary>
		/// Kept as a separate list of ProductData without rates, alongside the rated
		/// RewardProducts.
		/// </summary>
		public List<ProductData> RewardProductFallback;
		public RewardData(int RewardExp, List<RewardMoneyData> RewardMoney, int RewardPickCount, List<RewardProductData> RewardProducts, List<ProductData> RewardProductFallback)
		{
			this.RewardExp = RewardExp;
			this.RewardMoney = RewardMoney;
			this.RewardPickCount = RewardPickCount;
			this.RewardProducts = RewardProducts;
			this.RewardProductFallback = RewardProductFallback;
		}
	}
}
