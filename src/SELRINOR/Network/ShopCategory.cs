/*
 * Sends the Shop category's calls: reading shops, refreshing one by name, buying an item or cards
 * for gold, checking whether an item can be bought, and handing over or restoring in-app purchase
 * data. Enter is the one call that takes no callbacks from its caller and gives it nothing back.
 */
using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class ShopCategory : RPCCategory
    {
        public ShopCategory(ISilvervineConnection connection) : base(connection, "Shop")
        {
        }

        public void ReadAllAsync(Action<Shop_ReadAll.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadAll", new Shop_ReadAll.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// Tells the server the user opened the shop; its answer only updates the user's data.
        /// </summary>
        public void Enter()
        {
            // The type arguments are spelled out because the untyped lambdas give C# nothing to
            // infer RetType from. Both lambdas are empty, so the Ret and any LogicError are
            // dropped at this point.
            Call<Shop_Enter.Arg, Shop_Enter.Ret>("Enter", new Shop_Enter.Arg(), ret => { }, error => { });
        }

        public void RefreshAsync(string shopName, Action<Shop_Refresh.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Refresh", new Shop_Refresh.Arg(shopName), callback, errorCallback);
        }

        /// <summary>
        /// timeBonus is sent as a plain flag alongside the item name, and its effect is decided by
        /// the server.
        /// </summary>
        public void BuyAsync(string shopItemName, bool timeBonus, Action<Shop_Buy.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Buy", new Shop_Buy.Arg(shopItemName, timeBonus), callback, errorCallback);
        }

        public void BuyCardByGoldAsync(CardName cardName, int amount, Action<Shop_BuyCardByGold.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("BuyCardByGold", new Shop_BuyCardByGold.Arg(cardName, amount), callback, errorCallback);
        }

        /// <summary>
        /// The seven purchase values are passed to the Arg by position, so their order here must
        /// match the Arg constructor's order; none is checked or converted first.
        /// </summary>
        public void DeliverInAppPurchaseDataAsync(string stamToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode, Action<Shop_DeliverInAppPurchaseData.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("DeliverInAppPurchaseData", new Shop_DeliverInAppPurchaseData.Arg(stamToken, productId, realCashMicros, market, currencyType, currencyCode, countryCode), callback, errorCallback);
        }

        public void RestoreInAppPurchaseDataAsync(Action<Shop_RestoreInAppPurchaseData.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("RestoreInAppPurchaseData", new Shop_RestoreInAppPurchaseData.Arg(), callback, errorCallback);
        }

        public void CheckBuyableAsync(string shopItemName, Action<Shop_CheckBuyable.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("CheckBuyable", new Shop_CheckBuyable.Arg(shopItemName), callback, errorCallback);
        }
    }
}
