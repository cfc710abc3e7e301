/*
 * Forwards the Card calls to the inherited Call. Each method names its call, builds the matching
 * Card_ Arg from its parameters in order, and passes both callbacks unchanged.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class CardCategory : RPCCategory
    {
        public CardCategory(ISilvervineConnection connection) : base(connection, "Card")
        {
        }

        public void LevelUpAsync(CardName cardName, Action<Card_LevelUp.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("LevelUp", new Card_LevelUp.Arg(cardName), callback, errorCallback);
        }

        /// <summary>
        /// AddSeen sends a list of card names in one call rather than one call per card.
        /// </summary>
        public void AddSeenAsync(List<CardName> cardNames, Action<Card_AddSeen.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddSeen", new Card_AddSeen.Arg(cardNames), callback, errorCallback);
        }

        public void GrindReworkedAsync(CardName cardName, Action<Card_GrindReworked.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("GrindReworked", new Card_GrindReworked.Arg(cardName), callback, errorCallback);
        }

        /// <summary>
        /// GrindMaxLevel adds a count to the card name, and no range is checked here, so zero or
        /// negative counts go through as given.
        /// </summary>
        public void GrindMaxLevelAsync(CardName cardName, int count, Action<Card_GrindMaxLevel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("GrindMaxLevel", new Card_GrindMaxLevel.Arg(cardName, count), callback, errorCallback);
        }
    }
}
