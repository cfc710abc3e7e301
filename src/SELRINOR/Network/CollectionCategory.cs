/*
 * Forwards the two Collection reward calls to the inherited Call. Each passes its call name, an
 * Arg built from its parameters in order, and both callbacks unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class CollectionCategory : RPCCategory
    {
        public CollectionCategory(ISilvervineConnection connection) : base(connection, "Collection")
        {
        }

        public void ReceiveCardRewardAsync(string collectionName, Action<Collection_ReceiveCardReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveCardReward", new Collection_ReceiveCardReward.Arg(collectionName), callback, errorCallback);
        }

        /// <summary>
        /// Unlike the card reward, the star reward also names a chapter, passed as a string rather
        /// than a number.
        /// </summary>
        public void ReceiveStarRewardAsync(string collectionName, string chapterIndex, Action<Collection_ReceiveStarReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveStarReward", new Collection_ReceiveStarReward.Arg(collectionName, chapterIndex), callback, errorCallback);
        }
    }
}
