/*
 * Sends the TestingCard category's calls through RPCCategory.Call: adding cards in bulk, or
 * setting one card's level.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// The server's test calls on the user's cards.
    /// </summary>
    public class TestingCardCategory : RPCCategory
    {
        public TestingCardCategory(ISilvervineConnection connection) : base(connection, "TestingCard")
        {
        }

        /// <summary>
        /// A single count goes into the Arg together with the whole name list, and neither the list
        /// nor the count is checked here.
        /// </summary>
        public void AddManyAsync(List<CardName> cardNames, int count, Action<TestingCard_AddMany.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddMany", new TestingCard_AddMany.Arg(cardNames, count), callback, errorCallback);
        }

        public void SetLevelAsync(CardName cardName, int level, Action<TestingCard_SetLevel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetLevel", new TestingCard_SetLevel.Arg(cardName, level), callback, errorCallback);
        }
    }
}
