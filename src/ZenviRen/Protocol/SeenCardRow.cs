using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A card the user has seen.
	/// </summary>
	public class SeenCardRow
	{
		public CardName cardName;
	}
}
