namespace EvtaRel.Data
{
	public static class CardTypeExt
	{
		/// <summary>
		/// Character and RangeCharacterCard both count as character cards; every other type does
		/// not.
		/// </summary>
		public static bool IsCharacterCard(this CardType cardType)
		{
			return cardType == CardType.Character || cardType == CardType.RangeCharacterCard;
		}
	}
}
