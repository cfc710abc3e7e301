namespace ZenviRen.Protocol
{
	/// <summary>
	/// One kind of money: the bought (cash) and the given (free) amounts.
	/// </summary>
	public class MoneyRow
	{
		public int cash;
		public int free;
	}
}
