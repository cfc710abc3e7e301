// Stand-in for the game's server: what a new user starts with (the server's own master data, in its plainest form).
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class NewUserContent
    {
        /// <summary>
        /// Money by type (free amounts), leaders, cards, and the decks by slot: the client's
        /// initial deck (InitialDeckData "StarterDeck") with its leader and cards. The contents'
        /// own decks (by the client's DeckType): the lab arena's starts as the first deck; the
        /// roulette's, which holds no event card (DeckValidHelper), is its own.
        /// </summary>
        public static string Json = @"{
            ""level"": 1,
            ""money"": { ""Gold"": 1000, ""Gem"": 100 },
            ""leaders"": [ ""SpiderManPeterParker"" ],
            ""cards"": [
                ""WaspJanetVanDyne"", ""WarMachineJamesRhodes"", ""SquirrelGirlDoreenAlleneGreen"", ""RhinoAlekseiMikhailovichSytsevich"",
                ""StarLordPeterQuill"", ""VenomEdwardBrock"", ""LokiLaufeyson"", ""GhostRiderJohnathonBlaze"",
                ""ThorThorOdinson"", ""DoctorStrangeStephenVincentStrange"", ""MassiveEarthquake"", ""AsgardianHerbalMedicine"",
                ""HawkeyeClintonBarton"", ""BlackWidowNatashaRomanoff""
            ],
            ""decks"": [
                {
                    ""name"": ""StarterDeck"",
                    ""leaderName"": ""SpiderManPeterParker"",
                    ""cardNames"": [
                        ""WaspJanetVanDyne"", ""WarMachineJamesRhodes"", ""SquirrelGirlDoreenAlleneGreen"", ""RhinoAlekseiMikhailovichSytsevich"",
                        ""StarLordPeterQuill"", ""VenomEdwardBrock"", ""LokiLaufeyson"", ""GhostRiderJohnathonBlaze"",
                        ""ThorThorOdinson"", ""DoctorStrangeStephenVincentStrange"", ""MassiveEarthquake"", ""AsgardianHerbalMedicine""
                    ]
                }
            ],
            ""contentsDecks"": [ ""Laboratory_Arena"" ],
            ""ownContentsDecks"": {
                ""Laboratory_Roulette"": {
                    ""name"": ""RouletteDeck"",
                    ""leaderName"": ""SpiderManPeterParker"",
                    ""cardNames"": [
                        ""WaspJanetVanDyne"", ""WarMachineJamesRhodes"", ""SquirrelGirlDoreenAlleneGreen"", ""RhinoAlekseiMikhailovichSytsevich"",
                        ""StarLordPeterQuill"", ""VenomEdwardBrock"", ""LokiLaufeyson"", ""GhostRiderJohnathonBlaze"",
                        ""ThorThorOdinson"", ""DoctorStrangeStephenVincentStrange"", ""HawkeyeClintonBarton"", ""BlackWidowNatashaRomanoff""
                    ]
                }
            }
        }";

        internal static void Give(ServerUser user)
        {
            var content = JObject.Parse(Json);
            var document = user.Document;
            var now = ServerClock.Now.RawValue;

            document.Write("levelAndExp", "", new JObject { ["level"] = content["level"], ["exp"] = 0 });
            foreach (var money in (JObject)content["money"])
            {
                document.Write("money", money.Key, new JObject { ["moneyType"] = money.Key, ["cash"] = 0, ["free"] = money.Value });
            }
            foreach (var leader in content["leaders"])
            {
                document.Write("leader", (string)leader, new JObject { ["leaderName"] = leader });
            }
            foreach (var card in content["cards"])
            {
                document.Write("card", (string)card, new JObject
                {
                    ["cardName"] = card,
                    ["level"] = 1,
                    ["extra"] = 0,
                    ["firstCreatedAt"] = now,
                    ["lastUpdatedAt"] = now,
                });
            }
            var decks = (JArray)content["decks"];
            foreach (var deckType in content["contentsDecks"])
            {
                document.Write("contentsDeck", (string)deckType, (JObject)decks[0].DeepClone());
            }
            foreach (var deck in (JObject)content["ownContentsDecks"])
            {
                document.Write("contentsDeck", deck.Key, (JObject)deck.Value);
            }
            for (var i = 0; i < decks.Count; i++)
            {
                var deck = (JObject)decks[i].DeepClone();
                deck["deckIndex"] = i;
                document.Write("deck", i.ToString(), deck);
            }
        }
    }

    public static class ServerClock
    {
        public static Timestamp Now { get { return Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC); } }
    }
}
