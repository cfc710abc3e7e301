/*
 * Holds a player's ordered list of CardDesc entries for a duel and answers lookups by id or name.
 * A deck built from CardInfo entries takes each card's cost from the duel's CardFactory master
 * data and numbers the ids upward from a start value; ChangeCardInfo rebuilds the list the same
 * way. Clone goes through the copy constructor and CopyCollection, while SetDeck copies only
 * references.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvtaRel.Duel
{
	public class Deck
	{
		public static readonly int MaxCardCount = 12;

		/// <summary>
		/// Json.NET serializes this list with reference tracking, so repeated references to it are
		/// written once.
		/// </summary>
		[JsonProperty(IsReference = true)]
		public List<CardDesc>													Cards											{ get; private set; }

		public Deck()
		{
			Cards = new List<CardDesc>();
		}
		
		public Deck(Deck deck)
		{
			// If CopyCollection.Clone returns anything other than a List<CardDesc>, the as-cast
			// leaves Cards null.
			Cards = (CopyCollection.Clone(deck.GetCards())) as List<CardDesc>;
		}
		
		[JsonConstructor]
		public Deck(List<CardDesc> cards)
		{
			// The passed list itself is kept, so the caller and the deck share it.
			Cards = cards;
		}

		public Deck(Duel duel, DeckInfo deckInfo, PlayerNo playerNo, int startID)
		{
			Cards = new List<CardDesc>();
			
			List<CardInfo> cardList = deckInfo.Cards;
			
			foreach (CardInfo cardInfo in cardList)
			{
				CardData masterData = duel.CardFactory.GetCardData(cardInfo.CardName);
				// Ids are consecutive: a startID of 100 with three cards gives 100, 101 and 102.
				CardDesc card = new CardDesc(cardInfo.CardName, startID, cardInfo.Level, playerNo, masterData.cost, false, false, false);
				Cards.Add(card);
				++startID;
			}
		}
		
		public List<CardDesc> GetCards() { return Cards; }
		
		public bool HasCardId(int cardId) {
			return Cards.Any(card => card.CardId == cardId);
		}
		
		public CardDesc FindCardById(int cardId)
		{
			// The scan is linear, the first card with the id is returned, and the method returns
			// null when none matches.
			foreach (CardDesc desc in Cards) {
				if (desc.CardId == cardId) {
					return desc;
				}
			}
			return null;
		}

		public CardDesc FindCard(string cardName)
		{
			return Cards.Find(card => card.Name == cardName);
		}

		public void AddCardDebug(CardDesc card)
		{
			Cards.Add(card);
		}
		
		public void ForeachDeck(Action<CardDesc> action)
		{
			foreach (CardDesc card in Cards) {
				// Changing Cards inside the action makes the List enumerator throw
				// InvalidOperationException.
				action(card);
			}
		}

		//デッキをコピー 順番ある状態
		public void SetDeck(Deck inputDeck)
		{
			// The CardDesc objects are shared with inputDeck, not copied; passing this deck itself
			// empties it, because Clear runs before the loop.
			Cards.Clear();
			foreach (CardDesc card in inputDeck.Cards) {
				Cards.Add(card);
			}
		}
		//デッキをコピー
		public Deck Clone()
		{
			Deck deckCopy = new Deck(this);
			return deckCopy;
		}

		//ソロから、パーティメンバー変更して再生成するときに、CardInfoから再度デッキの中身を入れるようにした。
		public void ChangeCardInfo(Duel duel, PlayerNo playerNo, List<CardInfo> cardInfos, int startId)
		{
			// A new list replaces Cards, so code holding the old list keeps the old cards.
			Cards = new List<CardDesc>();

			foreach (CardInfo cardInfo in cardInfos)
			{
				CardData masterData = duel.CardFactory.GetCardData(cardInfo.CardName);
				CardDesc card = new CardDesc(cardInfo.CardName, startId, cardInfo.Level, playerNo, masterData.cost, false, false, false);
				Cards.Add(card);
				++startId;
			}
		}

	}
}
