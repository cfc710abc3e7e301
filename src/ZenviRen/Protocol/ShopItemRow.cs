namespace ZenviRen.Protocol
{
	/// <summary>
	/// A shop item as the user's shop holds it: how many more may be bought.
	/// </summary>
	public class ShopItemRow
	{
		public int availableCount;
	}
}
