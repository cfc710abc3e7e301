/*
 * Holds a predefined deck: its name, its display strings, its leader card and its card names. It
 * converts implicitly to DeckInfo for code that expects a regular deck.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvtaRel.Data
{
	public class SampleDeckData
	{
		public SampleDeckData(string name, string displayNameKey, string displayName, bool initialDeck, string leaderCard, IEnumerable<string> cards)
		{
			Name = name;
			DisplayNameKey = displayNameKey;
			DisplayName = displayName;
			LeaderCard = leaderCard;
			InitialDeck = initialDeck;
			Cards = cards;
		}

		public string Name { get; private set; }

		public string DisplayNameKey { get; private set; }

		public string DisplayName { get; private set; }

		public bool InitialDeck { get; private set; }

		public string LeaderCard { get; private set; }
		public IEnumerable<string> Cards { get; private set; }

		/// <summary>
		/// 덱 정보로 변환해서 반환합니다.
		/// </summary>
		/// <param name="deck"></param>
		/// <returns></returns>
		public static implicit operator DeckInfo(SampleDeckData deck)
		{
			List<CardInfo> cardInfoList = new List<CardInfo>();

			// Each listed name becomes its own CardInfo with 1 as the second argument, so a name
			// listed twice gives two entries.
			foreach (var cardName in deck.Cards)
			{
				cardInfoList.Add(new CardInfo(cardName, 1));
			}

			// DisplayName, not Name, becomes the DeckInfo's first argument. DisplayNameKey and
			// InitialDeck are not carried over.
			return new DeckInfo(deck.DisplayName, deck.LeaderCard, cardInfoList);
		}
	}
}
