using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Copies of a reworked card the user may grind until endTime.
	/// </summary>
	public class CardReworkRow
	{
		public int count;
		public Timestamp endTime;
	}
}
