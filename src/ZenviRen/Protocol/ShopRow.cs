using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A shop of the user: the names of the items it offers (a JSON array), the day its stock
	/// began and how often the user restocked it that day.
	/// </summary>
	public class ShopRow
	{
		public string shopName;
		public string catalog;
		public EpochDate<EpochDateBorder.BorderShop> startDate;
		public int refreshCount;
	}
}
