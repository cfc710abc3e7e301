/*
 * Wraps the server's shop calls for the client and builds shop listings from two sources: the
 * user's shop rows in serverData and the static item data in Data.DB.ShopItemDataRepository. Each
 * purchase, refresh, restore or check runs through RPCModule.Shop (or CardBox), passing the result
 * back through success or fail callbacks, or through dispatched UI messages. GetShopItems reads a
 * shop's JSON catalog and keeps items that have both a row and static data. It then drops items
 * outside their sale window and hides any item whose prerequisite is still listed, sorting the
 * rest by display order.
 */
using Melvezo;
using SELRINOR.Network;
using System;
using System.Collections.Generic;
using ZenviRen.Protocol;
using ZenviRen.UI.Shop;
using ZenviRen.UI.Modal;
using EvtaRel;
using ZenviRen.UI.DeckEditor;

namespace ZenviRen
{
    class ShopModule : Module
    {
        [Injection]
        ServerDataModule                                            serverData = null;
        public void ReadAll(Action<List<string>> success, Action failed = null)
        {
            // Replacing a null callback with a no-op lets both failure paths below call failed()
            // without a null check.
            failed = failed ?? (() => { });

            // With no user loaded, this fails at once and never reaches the server.
            if (serverData.User == null)
            {
                failed();
                return;
            }

            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.ReadAllAsync((result) =>
            {
                success(result.specialOfferProductIds);
            }, (result) =>
            {
                failed();
                Trace.Error($"ReadAllAsync is Failed:{result.msg}");
            });
        }
        public void Enter()
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();

            if (rpc != null)
                rpc.Shop.Enter();
        }
        public void Refresh(string shopName, Action success)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // On failure this only logs; success is not called and the caller gets no signal.
            rpc.Shop.RefreshAsync(shopName, (result) =>
            {
                success();
            }, (result) =>
            {
                Trace.Error($"RefreshAsync is Failed:{result.msg}");
            });
        }
        public void Buy(string name, bool timeBonus, Action success, Action fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.BuyAsync(name, timeBonus, (result) =>
            {
                success();
            }, (result) =>
            {
                // fail runs before the error is logged, so the caller hears about the failure even
                // if logging has side effects.
                fail();
                Trace.Error($"BuyAsync is Failed:{result.msg}");
            });
        }
        public void BuyCardByGold (string cardName, int amount)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            // The raw card name is converted to CardName for the server, but the original string
            // is kept for the UI messages below. Failure has no handler (null).
            rpc.Shop.BuyCardByGoldAsync(cardName.FromRawValue<CardName>(), amount, (result) =>
            {
                // After a gold purchase, the deck editor and any open card detail popup are told
                // to refresh this card.
                new DeckEditorMessage.UpdateCard
                {
                    CardName = cardName
                }.Dispatch();
                new DetailCardPopup.Update
                {
                    CardRow = GameSystem.FindModule<CardModule>().GetCard(cardName)
                }.Dispatch();

                MailModule mailModule = GameSystem.FindModule<MailModule>();

                if(mailModule != null)
                {
                    // If the purchase produced mail rewards, PopItemPurchased takes them for this
                    // shop item and shows them in a reward modal with the presentation skipped.
                    new ModalModule.OpenMailRewardCall
                    {
                        RewardKey = "SHOP_ITEM_PURCHASED",
                        RewardDataList = mailModule.PopItemPurchased(result.shopItemName),
                        IsSkipPresentation = true
                    }.Dispatch();
                }
            }, null);
        }

        public ShopRow GetShop(string shopName)
        {
            return serverData.User.Shop.ReadByKey(shopName);
        }
        public ShopItemRow GetShopItem(string itemName)
        {
            return serverData.User.ShopItem.ReadByKey(itemName);
        }

        public ShopItemUIData GetShopItemUIData (string itemName)
        {
            // An item counts only when the user has a server row and static data also exists under
            // the same name; otherwise this returns null.
            ShopItemRow row = serverData.User.ShopItem.ReadByKey(itemName);
            ShopItemData data;

            if (row != null && Data.DB.ShopItemDataRepository.Data.TryGetValue(itemName, out data))
            {
                return new ShopItemUIData(data, row);
            }

            return null;
        }
        public List<ShopItemUIData> GetShopItems(string shopName)
        {
            List<ShopItemUIData> result = new List<ShopItemUIData>();

            // If the shop is unknown, the result stays empty.
            ShopRow shopRow = GetShop(shopName);

            if (shopRow != null)
            {
                Dictionary<string, ShopItemUIData>      itemDic = new Dictionary<string, ShopItemUIData>();
                DateTime                                nowTime = DateTime.UtcNow;

                // The catalog is a JSON array of shop item names, e.g. ["A","B"].
                List<string> targetList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(shopRow.catalog);
                foreach (var targetShopItemName in targetList)
                {
                    ShopItemRow row = GetShopItem(targetShopItemName);
                    ShopItemData data;

                    if (row != null && Data.DB.ShopItemDataRepository.Data.TryGetValue(targetShopItemName, out data))
                    {
                        // Both bounds are strict UTC comparisons, so an item is hidden at exactly
                        // its StartDate or EndDate.
                        if (data.StartDate < nowTime && nowTime < data.EndDate)
                        {
                            ShopItemUIData itemData = new ShopItemUIData(data, row);

                            // Dictionary.Add throws if the same item name appears twice in the
                            // catalog.
                            itemDic.Add(targetShopItemName, itemData);
                        }
                    }
                }

                foreach (ShopItemUIData data in itemDic.Values)
                {
                    string prerequiste = data.ShopItemData.Prerequisite;
                    
                    // An item stays hidden while its prerequisite is itself on offer. Example: if
                    // both A and B are in their sale windows and B requires A, only A is listed.
                    // Once A leaves the catalog or its window, B appears.
                    if (prerequiste.IsNullOrEmpty() || false == itemDic.ContainsKey(prerequiste))
                    {
                        result.Add(data);
                    }
                }

                // Orders by DisplayOrder ascending; List.Sort is not stable, so items with equal
                // DisplayOrder may come out in any order.
                result.Sort((a, b) => { return a.ShopItemData.DisplayOrder.CompareTo(b.ShopItemData.DisplayOrder); });
            }

            return result;
        }
        public void BuyInAppPurchase(string stamToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode, Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.DeliverInAppPurchaseDataAsync(stamToken, productId, realCashMicros, market, currencyType, currencyCode, countryCode,
                (ret) =>
                {
                    // Success is reported by dispatching CompleteBuyShopItem with the product id,
                    // not through the success callback.
                    new ShopMessage.CompleteBuyShopItem
                    {
                        ProductId = productId
                    }.Dispatch();
                },
                (error) =>
                {
                    fail(error.msg);
                    // On error the shop UI's input block is lifted after fail runs, so the player
                    // can act again.
                    new ShopUI.DisableInputBlock().Dispatch();
                });
        }
        public void BillingRestore(Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.RestoreInAppPurchaseDataAsync((ret) =>
            {

            },
            (error) =>
            {
                // Only the error path reports back, passing the server's message to fail.
                fail(error.msg);
            });
        }
        public void CheckBuyableItem(string shopItemName, Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.CheckBuyableAsync(shopItemName, (ret) =>
            {
                success();
            },
            (error) =>
            {
                fail(error.msg);
            });
        }
        public void ResetPersonalChest(string chestName, Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // The chest reset goes through the CardBox RPC service rather than Shop.
            rpc.CardBox.ResetAsync(chestName, (ret) =>
            {
                success();
            },
            (error) =>
            {
                fail(error.msg);
            });
        }
    }
}
