/*
 * Forwards the CardBox Reset call through the inherited Call, its Arg holding the box's key
 * string, with both callbacks passed unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class CardBoxCategory : RPCCategory
    {
        public CardBoxCategory(ISilvervineConnection connection) : base(connection, "CardBox")
        {
        }

        public void ResetAsync(string cardBoxKey, Action<CardBox_Reset.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Reset", new CardBox_Reset.Arg(cardBoxKey), callback, errorCallback);
        }
    }
}
