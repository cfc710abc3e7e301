namespace EvtaRel.Data
{
	public static class CardTypeExt
	{
		/// <summary>
		/// MeleeCharacterCard and RangeCharacterCard both count as character cards; every other type
		/// does not.
		/// </summary>
		public static bool IsCharacterCard(this CardType cardType)
		{
			return cardType == CardType.MeleeCharacterCard || cardType == CardType.RangeCharacterCard;
		}
	}
}
