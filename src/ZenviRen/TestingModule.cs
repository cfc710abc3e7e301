using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;

namespace ZenviRen
{
    /// <summary>
    /// The debug tools' changes to the user's data, made through the server's test calls.
    /// </summary>
    public class TestingModule : Module
    {
        /// <summary>
        /// A store product asked for by the debug tools, bypassing the store. Nothing takes it:
        /// store products are given only for a store receipt the server has checked.
        /// </summary>
        public class InAppPurchase : MessageBase
        {
            public string productId;
        }

        [Injection]
        RPCModule rpc;

        /// <summary>
        /// The user's gold.
        /// </summary>
        public int Gold
        {
            get
            {
                var query = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
                return query.Query() ? query.Money : 0;
            }
        }

        /// <summary>
        /// Gives count of each card, in name order; onAdded runs once they are the user's.
        /// </summary>
        public void AddSortedCards(List<string> cardNames, int count = 1, Action onAdded = null)
        {
            var sorted = cardNames.OrderBy(name => name, StringComparer.Ordinal).Select(EnumImpl<CardName>.FromRawValue).ToList();
            rpc.TestingCard.AddManyAsync(sorted, count,
                result => onAdded?.Invoke(),
                error => Trace.Error("TestingCard.AddMany is Failed: " + error.msg));
        }

        /// <summary>
        /// Counts every stage of the type up to stageId as cleared.
        /// </summary>
        public void SetStoryProgress(string stageType, int stageId)
        {
            rpc.Testing.SetStoryProgressAsync(stageType, stageId.ToString(),
                result => { },
                error => Trace.Error("Testing.SetStoryProgress is Failed: " + error.msg));
        }
    }
}
