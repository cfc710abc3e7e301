// Stand-in for the game's server: the user's cards, their level-ups and their grinding into particles (category "Card").
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class CardCalls
    {
        /// <summary>
        /// The server's card master data, in its plainest form: each card's [rarity, maximum
        /// level]; per rarity, the steps of its level-ups (step 0 raises level 1 to 2) as the
        /// extra copies and the gold they take and the user exp they give; and per rarity, the
        /// particle money that stands in for missing copies (ratio particles a copy) and that a
        /// ground copy gives (exchange; maxLevelExchange for a copy beyond the maximum level, but
        /// a renewed card's while the renewal lasts); and the card renewal: the renewed cards,
        /// which their owners may grind until its end time.
        /// </summary>
        public static string Json = @"{
            ""cards"": {
                ""WaspJanetVanDyne"": [ ""Common"", 5 ], ""WarMachineJamesRhodes"": [ ""Common"", 5 ], ""SquirrelGirlDoreenAlleneGreen"": [ ""Common"", 5 ],
                ""RhinoAlekseiMikhailovichSytsevich"": [ ""Uncommon"", 5 ], ""StarLordPeterQuill"": [ ""Uncommon"", 5 ], ""AsgardianHerbalMedicine"": [ ""Uncommon"", 5 ],
                ""VenomEdwardBrock"": [ ""Rare"", 5 ], ""LokiLaufeyson"": [ ""Rare"", 5 ], ""GhostRiderJohnathonBlaze"": [ ""Rare"", 5 ], ""MassiveEarthquake"": [ ""Rare"", 5 ],
                ""ThorThorOdinson"": [ ""Epic"", 5 ], ""DoctorStrangeStephenVincentStrange"": [ ""Epic"", 5 ],
                ""SpiderManPeterParker"": [ ""Legendary"", 5 ], ""BlackPantherTChalla"": [ ""Legendary"", 5 ]
            },
            ""levelUp"": {
                ""Common"": [ { ""count"": 2, ""gold"": 50, ""exp"": 5 }, { ""count"": 4, ""gold"": 100, ""exp"": 10 }, { ""count"": 8, ""gold"": 200, ""exp"": 20 }, { ""count"": 16, ""gold"": 400, ""exp"": 40 } ],
                ""Uncommon"": [ { ""count"": 2, ""gold"": 100, ""exp"": 10 }, { ""count"": 4, ""gold"": 200, ""exp"": 20 }, { ""count"": 8, ""gold"": 400, ""exp"": 40 }, { ""count"": 16, ""gold"": 800, ""exp"": 80 } ],
                ""Rare"": [ { ""count"": 2, ""gold"": 200, ""exp"": 20 }, { ""count"": 4, ""gold"": 400, ""exp"": 40 }, { ""count"": 8, ""gold"": 800, ""exp"": 80 }, { ""count"": 16, ""gold"": 1600, ""exp"": 160 } ],
                ""Epic"": [ { ""count"": 2, ""gold"": 400, ""exp"": 40 }, { ""count"": 4, ""gold"": 800, ""exp"": 80 }, { ""count"": 8, ""gold"": 1600, ""exp"": 160 }, { ""count"": 16, ""gold"": 3200, ""exp"": 320 } ],
                ""Legendary"": [ { ""count"": 1, ""gold"": 800, ""exp"": 80 }, { ""count"": 2, ""gold"": 1600, ""exp"": 160 }, { ""count"": 4, ""gold"": 3200, ""exp"": 320 }, { ""count"": 8, ""gold"": 6400, ""exp"": 640 } ]
            },
            ""rarities"": {
                ""Common"": { ""particle"": ""CommonParticle"", ""ratio"": 5, ""exchange"": 5, ""maxLevelExchange"": 10 },
                ""Uncommon"": { ""particle"": ""UncommonParticle"", ""ratio"": 5, ""exchange"": 5, ""maxLevelExchange"": 10 },
                ""Rare"": { ""particle"": ""RareParticle"", ""ratio"": 5, ""exchange"": 5, ""maxLevelExchange"": 10 },
                ""Epic"": { ""particle"": ""EpicParticle"", ""ratio"": 5, ""exchange"": 5, ""maxLevelExchange"": 10 }
            },
            ""renewal"": { ""endTime"": 4102444800000, ""cards"": [ ""RhinoAlekseiMikhailovichSytsevich"", ""LokiLaufeyson"" ] }
        }";

        public static void Register(GameServer server)
        {
            server.Handle("Card", "LevelUp", LevelUp);
            server.Handle("Card", "AddSeen", AddSeen);
            server.Handle("Card", "GrindReworked", GrindReworked);
            server.Handle("Card", "GrindMaxLevel", GrindMaxLevel);
        }

        /// <summary>
        /// {cardName} -> {userPatch, rewardExp}: the owned card (NOT_OWNED) below its maximum level
        /// (MAX_LEVEL) goes up one level. The step's copies come from its extra copies, the
        /// missing ones from its rarity's particles (NOT_ENOUGH_CARD), and the step's gold is paid
        /// (NOT_ENOUGH_GOLD); the user gets the step's exp.
        /// </summary>
        private static JObject LevelUp(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var cardName = (string)arg["cardName"];
            var card = user.Document.Read("card", cardName);
            var master = Master();
            var info = master["cards"][cardName] as JArray;
            if (card == null || info == null)
            {
                throw new LogicException("NOT_OWNED");
            }
            var rarity = (string)info[0];
            var level = (int)card["level"];
            var steps = (JArray)master["levelUp"][rarity];
            if (level >= (int)info[1] || level > steps.Count)
            {
                throw new LogicException("MAX_LEVEL");
            }
            var step = steps[level - 1];

            var extra = (int)card["extra"];
            var count = (int)step["count"];
            if (extra < count)
            {
                var rarityData = master["rarities"][rarity];
                if (rarityData == null || !Pay(user, (string)rarityData["particle"], (count - extra) * (int)rarityData["ratio"]))
                {
                    throw new LogicException("NOT_ENOUGH_CARD");
                }
                extra = count;
            }
            if (!Pay(user, "Gold", (int)step["gold"]))
            {
                throw new LogicException("NOT_ENOUGH_GOLD");
            }

            card["level"] = level + 1;
            card["extra"] = extra - count;
            card["lastUpdatedAt"] = ServerClock.Now.RawValue;
            user.Document.Write("card", cardName, card);

            var rewardExp = (int)step["exp"];
            var levelAndExp = user.Document.Read("levelAndExp", "");
            levelAndExp["exp"] = (int)levelAndExp["exp"] + rewardExp;
            user.Document.Write("levelAndExp", "", levelAndExp);

            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["rewardExp"] = rewardExp,
            };
        }

        /// <summary>
        /// {cardNames} -> {userPatch}: the cards neither owned nor seen yet are kept as seen.
        /// </summary>
        private static JObject AddSeen(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            foreach (var name in ((JArray)arg["cardNames"]).Select(token => (string)token).Distinct())
            {
                if (user.Document.Read("card", name) == null && user.Document.Read("seenCard", name) == null)
                {
                    user.Document.Write("seenCard", name, new JObject { ["cardName"] = name });
                }
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// While the renewal lasts, the user gets a rework row for each renewed card they own: its
        /// copies (the card, those its level-ups took and its extra ones) and the renewal's end
        /// time.
        /// </summary>
        public static void Rework(ServerUser user)
        {
            var master = Master();
            var endTime = (long)master["renewal"]["endTime"];
            foreach (var cardName in master["renewal"]["cards"].Select(token => (string)token))
            {
                var card = user.Document.Read("card", cardName);
                if (card != null && ServerClock.Now.RawValue <= endTime)
                {
                    var steps = (JArray)master["levelUp"][(string)master["cards"][cardName][0]];
                    var count = 1 + (int)card["extra"] + steps.Take((int)card["level"] - 1).Sum(step => (int)step["count"]);
                    user.Document.Write("cardRework", cardName, new JObject { ["count"] = count, ["endTime"] = endTime });
                }
            }
        }

        /// <summary>
        /// {cardName} -> {userPatch}: the copies of a reworked card, while its rework lasts
        /// (NOT_REWORKED), are ground: the card and its rework row go, and the user gets its
        /// rarity's particles for each copy, as a delivered GRIND_REWARD mail, and the gold its
        /// level-ups cost (the client adds that to the mail's rewards it shows).
        /// </summary>
        private static JObject GrindReworked(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var cardName = (string)arg["cardName"];
            var rework = user.Document.Read("cardRework", cardName);
            if (rework == null || (int)rework["count"] <= 0 || (long)rework["endTime"] < ServerClock.Now.RawValue)
            {
                throw new LogicException("NOT_REWORKED");
            }
            var master = Master();
            var rarity = (string)master["cards"][cardName][0];
            var rarityData = master["rarities"][rarity];

            var card = user.Document.Read("card", cardName);
            var gold = 0;
            if (card != null)
            {
                var steps = (JArray)master["levelUp"][rarity];
                for (var level = 1; level < (int)card["level"] && level <= steps.Count; level++)
                {
                    gold += (int)steps[level - 1]["gold"];
                }
                user.Document.Remove("card", cardName);
            }
            if (rarityData != null)
            {
                MailCalls.Send(user, "GRIND_REWARD", new[] { cardName }, new JArray { new JArray("Money", rarityData["particle"], (int)rework["count"] * (int)rarityData["exchange"]) }, true);
            }
            Earn(user, "Gold", gold);
            user.Document.Remove("cardRework", cardName);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {cardName, count} -> {userPatch}: count extra copies of a card at its maximum level
        /// (NOT_MAX_LEVEL, NOT_ENOUGH_CARD) are ground into its rarity's particles, given as a
        /// delivered GRIND_REWARD mail: maxLevelExchange a copy, or exchange for a renewed card
        /// while the renewal lasts, as the client's grind popup shows.
        /// </summary>
        private static JObject GrindMaxLevel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var cardName = (string)arg["cardName"];
            var count = (int)arg["count"];
            var card = user.Document.Read("card", cardName);
            var master = Master();
            var info = master["cards"][cardName] as JArray;
            if (card == null || info == null || (int)card["level"] < (int)info[1])
            {
                throw new LogicException("NOT_MAX_LEVEL");
            }
            if (count <= 0 || (int)card["extra"] < count)
            {
                throw new LogicException("NOT_ENOUGH_CARD");
            }
            var rarityData = master["rarities"][(string)info[0]];
            if (rarityData == null)
            {
                throw new LogicException("NO_PARTICLE");
            }
            card["extra"] = (int)card["extra"] - count;
            card["lastUpdatedAt"] = ServerClock.Now.RawValue;
            user.Document.Write("card", cardName, card);
            var renewed = master["renewal"]["cards"].Any(token => (string)token == cardName) && ServerClock.Now.RawValue <= (long)master["renewal"]["endTime"];
            MailCalls.Send(user, "GRIND_REWARD", new[] { cardName }, new JArray { new JArray("Money", rarityData["particle"], count * (int)rarityData[renewed ? "exchange" : "maxLevelExchange"]) }, true);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        private static JObject Master()
        {
            return JObject.Parse(Json);
        }

        /// <summary>
        /// Takes amount of the money, the free part first; false, taking nothing, when the user
        /// holds less.
        /// </summary>
        private static bool Pay(ServerUser user, string moneyType, int amount)
        {
            var money = user.Document.Read("money", moneyType) ?? new JObject { ["moneyType"] = moneyType, ["cash"] = 0, ["free"] = 0 };
            var free = (int)money["free"];
            var cash = (int)money["cash"];
            if (free + cash < amount)
            {
                return false;
            }
            var fromFree = System.Math.Min(free, amount);
            money["free"] = free - fromFree;
            money["cash"] = cash - (amount - fromFree);
            user.Document.Write("money", moneyType, money);
            return true;
        }

        private static void Earn(ServerUser user, string moneyType, int amount)
        {
            if (amount <= 0)
            {
                return;
            }
            var money = user.Document.Read("money", moneyType) ?? new JObject { ["moneyType"] = moneyType, ["cash"] = 0, ["free"] = 0 };
            money["free"] = (int)money["free"] + amount;
            user.Document.Write("money", moneyType, money);
        }
    }
}
