// Stand-in for the game's server: the shops, their purchases and random boxes (category "Shop").
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class ShopCalls
    {
        /// <summary>
        /// The shops (the server's master data, in its plainest form). A shop offers the items of
        /// its catalog, restocked every day; a shop with "refreshPrice" may be restocked by the
        /// user that many times a day, each for its price. An item costs "price" of the money
        /// "priceType", or is sold by the store as "toyProductId"; its "sellingType" says how
        /// often: Once, Fixed (always), Periodic ("count" a day), TimeBonus ("count" free ones a
        /// day, "bonusHours" apart, besides the paid ones). It gives its products [type, name,
        /// count]; a RandomBox product opens that many of the box, each drawing "count" cards of
        /// the box's cards by their weights. A card-by-gold item sells the cards it lists.
        /// </summary>
        public static string Json = @"{
            ""shops"": {
                ""CardPack"": { ""catalog"": [ ""G1_Free"", ""G1_Single"", ""G1_Ten"" ] },
                ""GoldRecharge"": { ""catalog"": [ ""Gold1000"" ] },
                ""GemRecharge"": { ""catalog"": [ ""Gem100"" ] },
                ""CardByGold"": { ""catalog"": [ ""CardByGoldCommon"", ""CardByGoldUncommon"" ] }
            },
            ""items"": {
                ""G1_Free"": { ""priceType"": ""None"", ""price"": 0, ""sellingType"": ""TimeBonus"", ""count"": 1, ""bonusHours"": 24, ""products"": [ [ ""RandomBox"", ""G1"", 1 ] ] },
                ""G1_Single"": { ""priceType"": ""Gem"", ""price"": 30, ""sellingType"": ""Fixed"", ""products"": [ [ ""RandomBox"", ""G1"", 1 ] ] },
                ""G1_Ten"": { ""priceType"": ""Gem"", ""price"": 300, ""sellingType"": ""Fixed"", ""products"": [ [ ""RandomBox"", ""G1"", 11 ] ] },
                ""Gold1000"": { ""priceType"": ""Gem"", ""price"": 50, ""sellingType"": ""Fixed"", ""products"": [ [ ""Money"", ""Gold"", 1000 ] ] },
                ""Gem100"": { ""toyProductId"": ""gem_100"", ""sellingType"": ""Fixed"", ""products"": [ [ ""Money"", ""Gem"", 100 ] ] },
                ""CardByGoldCommon"": { ""priceType"": ""Gold"", ""price"": 100, ""sellingType"": ""Periodic"", ""count"": 20,
                    ""cards"": [ ""WaspJanetVanDyne"", ""WarMachineJamesRhodes"", ""SquirrelGirlDoreenAlleneGreen"" ], ""products"": [ [ ""Card"", ""WaspJanetVanDyne"", 1 ] ] },
                ""CardByGoldUncommon"": { ""priceType"": ""Gold"", ""price"": 400, ""sellingType"": ""Periodic"", ""count"": 10,
                    ""cards"": [ ""RhinoAlekseiMikhailovichSytsevich"", ""StarLordPeterQuill"", ""AsgardianHerbalMedicine"" ], ""products"": [ [ ""Card"", ""StarLordPeterQuill"", 1 ] ] }
            },
            ""boxes"": {
                ""G1"": { ""count"": 1, ""cards"": {
                    ""WaspJanetVanDyne"": 100, ""WarMachineJamesRhodes"": 100, ""SquirrelGirlDoreenAlleneGreen"": 100,
                    ""RhinoAlekseiMikhailovichSytsevich"": 50, ""StarLordPeterQuill"": 50, ""AsgardianHerbalMedicine"": 50,
                    ""VenomEdwardBrock"": 20, ""LokiLaufeyson"": 20, ""GhostRiderJohnathonBlaze"": 20, ""MassiveEarthquake"": 20,
                    ""ThorThorOdinson"": 5, ""DoctorStrangeStephenVincentStrange"": 5 } }
            }
        }";

        private const string SHOP_ITEM_PURCHASED = "SHOP_ITEM_PURCHASED";

        private static readonly Random random = new Random();

        public static void Register(GameServer server)
        {
            server.Handle("Shop", "ReadAll", ReadAll);
            server.Handle("Shop", "Enter", Enter);
            server.Handle("Shop", "Refresh", Refresh);
            server.Handle("Shop", "Buy", Buy);
            server.Handle("Shop", "BuyCardByGold", BuyCardByGold);
            server.Handle("Shop", "CheckBuyable", CheckBuyable);
            server.Handle("Shop", "DeliverInAppPurchaseData", DeliverInAppPurchaseData);
            server.Handle("Shop", "RestoreInAppPurchaseData", RestoreInAppPurchaseData);
        }

        private static JObject Data { get { return JObject.Parse(Json); } }

        /// <summary>
        /// Gives the user today's stock of every shop: a shop whose day is over starts a new day
        /// with its items on sale again.
        /// </summary>
        public static void Stock(ServerUser user)
        {
            var data = Data;
            var today = Today(user);
            foreach (var shop in ((JObject)data["shops"]).Properties())
            {
                var row = user.Document.Read("shop", shop.Name);
                if (row != null && (int)row["startDate"] == today)
                {
                    continue;
                }
                var catalog = (JArray)shop.Value["catalog"];
                user.Document.Write("shop", shop.Name, new JObject
                {
                    ["shopName"] = shop.Name,
                    ["catalog"] = catalog.ToString(Newtonsoft.Json.Formatting.None),
                    ["startDate"] = today,
                    ["refreshCount"] = 0,
                });
                foreach (var name in catalog)
                {
                    StockItem(user, data, (string)name, row == null);
                }
            }
        }

        /// <summary>
        /// An item on sale again: Periodic ones get their day's count, time bonus ones their day's
        /// free purchases (the time of the next one stays).
        /// </summary>
        private static void StockItem(ServerUser user, JObject data, string name, bool isNew)
        {
            var item = (JObject)data["items"][name];
            var row = user.Document.Read("shopItem", name);
            var sellingType = (string)item["sellingType"];
            if (row != null && !isNew && sellingType != "Periodic" && sellingType != "TimeBonus")
            {
                return;
            }
            row = row ?? new JObject { ["itemName"] = name, ["nextAvailableTime"] = ServerClock.Now.RawValue };
            row["availableCount"] = sellingType == "Fixed" || sellingType == "Once" ? 1 : (int)item["count"];
            var cards = item["cards"] as JArray;
            if (cards != null)
            {
                row["parcelInput"] = new JObject { ["Data"] = new JArray { new JArray { "card", item["products"][0][1], item["products"][0][2].ToString() } } };
            }
            user.Document.Write("shopItem", name, row);
        }

        /// <summary>
        /// {} -> {userPatch, specialOfferProductIds}: today's stock; the store products of the
        /// special offers.
        /// </summary>
        private static JObject ReadAll(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            var ids = new JArray();
            var data = Data;
            var offers = data["shops"]["SpecialOffer"];
            if (offers != null)
            {
                foreach (var name in offers["catalog"])
                {
                    var id = (string)data["items"][(string)name]["toyProductId"];
                    if (id != null)
                    {
                        ids.Add(id);
                    }
                }
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()), ["specialOfferProductIds"] = ids };
        }

        /// <summary>
        /// {} -> {userPatch}: the user opened the shop.
        /// </summary>
        private static JObject Enter(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            return Patch(user);
        }

        /// <summary>
        /// {shopName} -> {userPatch}: the user restocks the shop, for the price of the restocks
        /// made today (the last price past the end of the list); its items are on sale again.
        /// </summary>
        private static JObject Refresh(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            var name = (string)arg["shopName"];
            var data = Data;
            var shop = data["shops"][name ?? ""] as JObject;
            var prices = shop == null ? null : shop["refreshPrice"] as JArray;
            if (prices == null)
            {
                throw new LogicException("INVALID_SHOP");
            }
            var row = user.Document.Read("shop", name);
            var count = (int)row["refreshCount"];
            if (count >= prices.Count)
            {
                throw new LogicException("REFRESH_LIMIT");
            }
            Pay(user, (string)shop["refreshMoneyType"], (int)prices[count]);
            row["refreshCount"] = count + 1;
            user.Document.Write("shop", name, row);
            foreach (var item in (JArray)shop["catalog"])
            {
                var itemRow = user.Document.Read("shopItem", (string)item);
                itemRow["availableCount"] = ((string)data["items"][(string)item]["sellingType"]) == "Periodic" ? (int)data["items"][(string)item]["count"] : 1;
                user.Document.Write("shopItem", (string)item, itemRow);
            }
            return Patch(user);
        }

        /// <summary>
        /// {shopItemName, timeBonus} -> {userPatch}: buys the item with the user's money, or
        /// takes one of its free purchases; what it gave comes as a delivered mail.
        /// </summary>
        private static JObject Buy(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            var name = (string)arg["shopItemName"];
            var data = Data;
            var item = Sellable(user, data, name);

            var row = user.Document.Read("shopItem", name);
            var sellingType = (string)item["sellingType"];
            if ((bool?)arg["timeBonus"] == true)
            {
                var now = ServerClock.Now;
                if (sellingType != "TimeBonus" || (int)row["availableCount"] <= 0 || now < new Timestamp((long)row["nextAvailableTime"]))
                {
                    throw new LogicException("NOT_AVAILABLE");
                }
                row["availableCount"] = (int)row["availableCount"] - 1;
                row["nextAvailableTime"] = (now + TimeSpan.FromHours((int)item["bonusHours"])).RawValue;
            }
            else
            {
                if ((string)item["priceType"] == "None" || (sellingType != "TimeBonus" && (int)row["availableCount"] <= 0))
                {
                    throw new LogicException("NOT_AVAILABLE");
                }
                Pay(user, (string)item["priceType"], (int)item["price"]);
                if (sellingType == "Once" || sellingType == "Periodic")
                {
                    row["availableCount"] = (int)row["availableCount"] - 1;
                }
            }
            user.Document.Write("shopItem", name, row);

            GiveAsMail(user, data, name, (JArray)item["products"]);
            return Patch(user);
        }

        /// <summary>
        /// {cardName, amount} -> {userPatch, shopItemName}: buys that many of a card the
        /// card-by-gold items sell, each one for the item's price and one of its purchases today.
        /// </summary>
        private static JObject BuyCardByGold(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            var cardName = (string)arg["cardName"];
            var amount = (int)arg["amount"];
            var data = Data;
            var match = ((JObject)data["items"]).Properties()
                .FirstOrDefault(x => x.Value["cards"] is JArray && ((JArray)x.Value["cards"]).Any(card => (string)card == cardName));
            if (match == null || amount <= 0)
            {
                throw new LogicException("INVALID_CARD");
            }
            var name = match.Name;
            var item = Sellable(user, data, name);
            var row = user.Document.Read("shopItem", name);
            if ((int)row["availableCount"] < amount)
            {
                throw new LogicException("NOT_AVAILABLE");
            }
            Pay(user, (string)item["priceType"], (int)item["price"] * amount);
            row["availableCount"] = (int)row["availableCount"] - amount;
            user.Document.Write("shopItem", name, row);

            GiveAsMail(user, data, name, new JArray { new JArray { "Card", cardName, amount } });
            var ret = Patch(user);
            ret["shopItemName"] = name;
            return ret;
        }

        /// <summary>
        /// {shopItemName} -> {userPatch}: fails as Buy would, before its price is asked.
        /// </summary>
        private static JObject CheckBuyable(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            var name = (string)arg["shopItemName"];
            var data = Data;
            Sellable(user, data, name, true);
            var row = user.Document.Read("shopItem", name);
            if ((int)row["availableCount"] <= 0 && (string)data["items"][name]["sellingType"] != "TimeBonus")
            {
                throw new LogicException("NOT_AVAILABLE");
            }
            return Patch(user);
        }

        /// <summary>
        /// {stamToken, productId, ...} -> {userPatch}: the store's proof of a purchase, checked
        /// with the store (NPA.NPBilling, once) before the item the store sold as that product (the
        /// app's prefix joined to the item's toyProductId) is sent as a SHOP_ITEM_PURCHASED mail
        /// that waits in the box, where the player takes it. INVALID_RECEIPT for a proof the store
        /// didn't give for it.
        /// </summary>
        private static JObject DeliverInAppPurchaseData(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Stock(user);
            var productId = (string)arg["productId"];
            var data = Data;
            var item = ((JObject)data["items"]).Properties().FirstOrDefault(x => x.Value["toyProductId"] != null && productId.EndsWith("_" + x.Value["toyProductId"]));
            var name = item == null ? null : item.Name;
            Sellable(user, data, name, true);
            if (!NPA.NPBilling.Instance.Redeem((string)arg["stamToken"], productId))
            {
                throw new LogicException("INVALID_RECEIPT");
            }
            MailCalls.Send(user, SHOP_ITEM_PURCHASED, new[] { name }, (JArray)item.Value["products"], false);
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: store purchases paid and not yet given. None were paid.
        /// </summary>
        private static JObject RestoreInAppPurchaseData(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            return Patch(user);
        }

        /// <summary>
        /// The item, on sale in one of the user's shops today and for the shop's money; a store
        /// product is sold by the store only (unless only checked).
        /// </summary>
        private static JObject Sellable(ServerUser user, JObject data, string name, bool storeProduct = false)
        {
            var item = name == null ? null : data["items"][name] as JObject;
            var onSale = item != null && ((JObject)data["shops"]).Properties()
                .Any(shop => user.Document.Read("shop", shop.Name) != null
                    && JArray.Parse((string)user.Document.Read("shop", shop.Name)["catalog"]).Any(x => (string)x == name));
            if (!onSale)
            {
                throw new LogicException("INVALID_ITEM");
            }
            if (item["toyProductId"] != null && !storeProduct)
            {
                throw new LogicException("STORE_PRODUCT");
            }
            return item;
        }

        /// <summary>
        /// Takes the price from the money: the given (free) amount first, then the bought one.
        /// </summary>
        internal static void Pay(ServerUser user, string moneyType, int price)
        {
            if (price <= 0)
            {
                return;
            }
            var money = user.Document.Read("money", moneyType);
            var free = money == null ? 0 : (int)money["free"];
            var cash = money == null ? 0 : (int)money["cash"];
            if (free + cash < price)
            {
                throw new LogicException("NOT_ENOUGH_MONEY");
            }
            var fromFree = Math.Min(free, price);
            money["free"] = free - fromFree;
            money["cash"] = cash - (price - fromFree);
            user.Document.Write("money", moneyType, money);
        }

        /// <summary>
        /// Gives the products and keeps what they gave as a delivered mail of the purchase; a
        /// card drawn from a box names the item it came from.
        /// </summary>
        private static void GiveAsMail(ServerUser user, JObject data, string itemName, JArray products)
        {
            var output = new JArray();
            foreach (JArray product in products)
            {
                if ((string)product[0] != "RandomBox")
                {
                    output.Add(AccountCalls.Give(user, product));
                    continue;
                }
                var box = (JObject)data["boxes"][(string)product[1]];
                for (var i = 0; i < (int)product[2] * (int)box["count"]; i++)
                {
                    var given = AccountCalls.Give(user, new JArray { "Card", Draw((JObject)box["cards"]), 1 });
                    given.Add(itemName);
                    output.Add(given);
                }
            }

            var now = ServerClock.Now;
            var input = new JArray(products.Select(product => new JArray(((JArray)product).Select(value => value.ToString()))));
            user.Document.Write("mail", (++user.LastMailId).ToString(), new JObject
            {
                ["template"] = SHOP_ITEM_PURCHASED,
                ["args"] = new JArray { itemName },
                ["parcelInput"] = new JObject { ["Data"] = input },
                ["parcelOutput"] = new JObject { ["Data"] = output },
                ["createdAt"] = now.RawValue,
                ["expireTime"] = (now + MailCalls.Lifetime).RawValue,
            });
        }

        /// <summary>
        /// One card, each with the chance of its weight among the box's.
        /// </summary>
        private static string Draw(JObject cards)
        {
            var total = cards.Properties().Sum(x => (int)x.Value);
            var roll = random.Next(total);
            foreach (var card in cards.Properties())
            {
                roll -= (int)card.Value;
                if (roll < 0)
                {
                    return card.Name;
                }
            }
            throw new LogicException("EMPTY_BOX");
        }

        private static JObject Patch(ServerUser user)
        {
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// Days since 1970-01-01 in the user's timezone: the shops' day.
        /// </summary>
        private static int Today(ServerUser user)
        {
            var account = user.Document.Read("account", "");
            var offset = TimeSpan.FromMinutes((int?)account["timezoneOffset"] ?? 0);
            return (int)Math.Floor((ServerClock.Now.ToDateTime(Timezone.UTC) + offset - new DateTime(1970, 1, 1)).TotalDays);
        }
    }
}
