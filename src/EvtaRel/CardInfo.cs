using Newtonsoft.Json;

namespace EvtaRel
{
	/// <summary>
	/// One card of a deck: the card's table name and its level.
	/// </summary>
	public class CardInfo
	{
		public CardInfo()
		{
		}

		public CardInfo(string cardName, int level)
		{
			CardName = cardName;
			Level = level;
		}

		[JsonProperty]
		public string CardName { get; set; }

		[JsonProperty]
		public int Level { get; set; }
	}
}
