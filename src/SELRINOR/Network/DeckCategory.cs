/*
 * Forwards the Deck calls to the inherited Call. Each passes its call name, an Arg built from its
 * parameters in order, and both callbacks unchanged.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class DeckCategory : RPCCategory
    {
        public DeckCategory(ISilvervineConnection connection) : base(connection, "Deck")
        {
        }

        /// <summary>
        /// AddDeck names the new deck by a string, while DeleteDeck, ModifyDeck and Rename pick an
        /// existing deck by index.
        /// </summary>
        public void AddDeckAsync(string name, LeaderName leaderName, List<CardName> cardNames, Action<Deck_AddDeck.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddDeck", new Deck_AddDeck.Arg(name, leaderName, cardNames), callback, errorCallback);
        }

        public void DeleteDeckAsync(int deckIndex, Action<Deck_DeleteDeck.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("DeleteDeck", new Deck_DeleteDeck.Arg(deckIndex), callback, errorCallback);
        }

        /// <summary>
        /// ModifyDeck sends a leader and card list for a deck index but no name, whereas Rename
        /// sends only the index and a name.
        /// </summary>
        public void ModifyDeckAsync(int deckIndex, LeaderName leaderName, List<CardName> cardNames, Action<Deck_ModifyDeck.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ModifyDeck", new Deck_ModifyDeck.Arg(deckIndex, leaderName, cardNames), callback, errorCallback);
        }

        /// <summary>
        /// ModifyContentsDeck picks its deck by a type string instead of an index, so the deck
        /// index numbering used by the other calls plays no part.
        /// </summary>
        public void ModifyContentsDeckAsync(string deckType, LeaderName leaderName, List<CardName> cardNames, Action<Deck_ModifyContentsDeck.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ModifyContentsDeck", new Deck_ModifyContentsDeck.Arg(deckType, leaderName, cardNames), callback, errorCallback);
        }

        public void RenameAsync(int deckIndex, string name, Action<Deck_Rename.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Rename", new Deck_Rename.Arg(deckIndex, name), callback, errorCallback);
        }
    }
}
