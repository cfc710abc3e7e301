using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A shop item as the user's shop holds it: how many more may be bought, when the next free
	/// purchase of a time bonus item comes, and what a card deal item gives ([kind, name, count]).
	/// </summary>
	public class ShopItemRow
	{
		public string itemName;
		public int availableCount;
		public Timestamp nextAvailableTime;
		public ParcelInput parcelInput;
	}
}
