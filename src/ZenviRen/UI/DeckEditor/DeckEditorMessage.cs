/*
 * Groups the deck editor's message types under one class. Each MessageBase subclass carries fields
 * for a dispatch: slot and card indexes, card names or elements, or a card id list.
 */
using System.Collections.Generic;
using Melvezo;
using ZenviRen.DeckEditor;

namespace ZenviRen.UI.DeckEditor
{
    public class DeckEditorMessage
    {
		public class AddToDeck : MessageBase
		{
			public int SlotIndex;
			public int CardIndex;
		}

		public class RemoveFromDeck : MessageBase
		{
			public int CardIndex;
		}

		public class AddDeckByDeckCode : MessageBase
		{
			public List<int> CardIDList;
		}

		public class UpdateCardAndOpenDetailPopup : MessageBase
		{
			public string CardName;
		}

		public class UpdateCard : MessageBase
		{
			public string CardName;
		}

		public class UpdateDeckCard : MessageBase
		{
			public int SlotIndex;
			public CardElement CardElement;
		}

		public class UpdateBinderCard : MessageBase
		{
			public CardElement CardElement;
		}

		/// <summary>
		/// Query: LeaderName is the input, and the QueryReply fields receive the matching scroll
		/// item and its index.
		/// </summary>
		public class GetLeaderListLeaderSlot : QueryBase
		{
			public string LeaderName;

			[QueryReply]
			public LeaderScrollItem LeaderItem;

			[QueryReply]
			public int Index;
		}
    }
}
