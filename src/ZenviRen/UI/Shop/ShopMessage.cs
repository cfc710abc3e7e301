/*
 * Message and query types that the shop UI parts exchange with Dispatch. They cover detail popup
 * requests carrying an item's ShopItemUIData, the purchase request and its completion, shop
 * resets, deck purchase, red-dot removal and a card image query. ShopItemGroup handles
 * CompleteBuyShopItem and dispatches ResetShopItem from its refresh button.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen.Localization;
using ZenviRen.Data;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI.Shop
{
    public class ShopMessage
    {
        public class ShowShopDetailCardPopup : MessageBase
        {
            public Vector3 StartPosition;
            public ShopItemUIData Data { get; set; }
        }

        public class ShowShopRandomBoxDetailPopup : MessageBase
        {
            public ShopItemUIData Data { get; set; }
        }

        public class ShowShopDeckDetailPopup : MessageBase
        {
            public ShopItemUIData Data { get; set; }
            public string DeckName { get; set; }
        }

        public class ShowShopMoneyDetailPopup : MessageBase
        {
            public ShopItemUIData Data { get; set; }
        }

        public class ShowSubscriptionDetailPopup : MessageBase
        {
            public ShopItemUIData Data { get; set; }
        }

        public class ShowSpecialOffersDetailPopup : MessageBase
        {
            public ShopItemUIData Data { get; set; }
        }

        public class ShowPersonalChestBoxUI : MessageBase
        {
            public ShopItemUIData Data { get; set; }
        }


        /// <summary>
        /// Takes the raw ShopItemData rather than the UI wrapper, together with the random box's
        /// own data.
        /// </summary>
        public class ShowShopRandomBoxProbability : MessageBase
        {
            public ShopItemData Data { get; set; }
            public RandomBoxData RandomBoxData { get; set; }
        }

        // 구매 요청
        public class BuyShopItem : MessageBase
        {
            public readonly ShopItemUIData ShopItemUIData;
            public readonly System.Action OnSuccessPresentation;
            public readonly System.Action OnFailPresentation;
            /// <summary>
            /// Both presentation callbacks are optional and default to null, so a handler must
            /// check them before invoking.
            /// </summary>
            public BuyShopItem(ShopItemUIData data, System.Action onSuccessPresentation = null, System.Action onFailPresentation = null)
            {
                ShopItemUIData = data;
                OnSuccessPresentation = onSuccessPresentation;
                OnFailPresentation = onFailPresentation;
            }
        }
        // 갱신
        public class CompleteBuyShopItem : MessageBase
        {
            /// <summary>
            /// ShopItemGroup matches this against its IN_APP_PURCHASE-prefixed keys; a null
            /// ProductId makes it fall back to ShopItemData.Name.
            /// </summary>
            public string ProductId { get; set; }
            public ShopItemData ShopItemData { get; set; }
        }
        // 상점 갱신
        public class ResetShopItem : MessageBase
        {
            /// <summary>
            /// ShopItemGroup fills this with its shop type when a refresh is confirmed.
            /// </summary>
            public string ShopName { get; set; }
        }
        // 특별 카드 거래 상점 갱신
        public class SpecialCardDealReset : ResetShopItem { }

        public class BuyDeckItemCall : MessageBase
        {
            public string DisplayName { get; set; }
            public List<string> CardPack { get; set; }
            public bool IsAddDeck { get; set; }
            public bool IsSupplyPack { get; set; }
        }

        public class RemoveToggleReddotIndicator : MessageBase
        {
            public string ShopName { get; set; }
        }

        //----------Query----------------
        public class GetShopItemCardViewImage : QueryBase
        {
            public string CardName = null;
            /// <summary>
            /// Marked as the reply, so the handler fills it from CardName.
            /// </summary>
            [QueryReply] public CardViewImage CardViewImage = null;
        }
    }
}
