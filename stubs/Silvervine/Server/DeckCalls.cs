// Stand-in for the game's server: the user's decks, kept by slot, written as the deck editor saves them (category "Deck").
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class DeckCalls
    {
        public static void Register(GameServer server)
        {
            server.Handle("Deck", "AddDeck", AddDeck);
            server.Handle("Deck", "DeleteDeck", DeleteDeck);
            server.Handle("Deck", "ModifyDeck", ModifyDeck);
            server.Handle("Deck", "ModifyContentsDeck", ModifyContentsDeck);
            server.Handle("Deck", "Rename", Rename);
        }

        /// <summary>
        /// {name, leaderName, cardNames} -> {userPatch, deckIndex}: the deck takes the slot after
        /// the last one, while the user has fewer than Decks.SlotCount (DECK_LIMIT).
        /// </summary>
        private static JObject AddDeck(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckIndex = user.Document.ReadAll("deck").Count;
            if (deckIndex >= Decks.SlotCount)
            {
                throw new LogicException("DECK_LIMIT");
            }
            var name = RequireName(arg);
            var deck = RequireDeck(user, arg);
            deck["deckIndex"] = deckIndex;
            deck["name"] = name;
            user.Document.Write("deck", deckIndex.ToString(), deck);
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["deckIndex"] = deckIndex,
            };
        }

        /// <summary>
        /// {deckIndex} -> {userPatch}: the decks after it move up one slot, so the slots stay
        /// 0..count-1. The last deck left is kept (LAST_DECK).
        /// </summary>
        private static JObject DeleteDeck(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckIndex = RequireDeckIndex(user, arg);
            var count = user.Document.ReadAll("deck").Count;
            if (count <= 1)
            {
                throw new LogicException("LAST_DECK");
            }
            for (var i = deckIndex + 1; i < count; i++)
            {
                var deck = user.Document.Read("deck", i.ToString());
                deck["deckIndex"] = i - 1;
                user.Document.Write("deck", (i - 1).ToString(), deck);
            }
            user.Document.Remove("deck", (count - 1).ToString());
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {deckIndex, leaderName, cardNames} -> {userPatch}: the slot's deck gets the leader and
        /// the cards; its name stays.
        /// </summary>
        private static JObject ModifyDeck(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckIndex = RequireDeckIndex(user, arg);
            var deck = RequireDeck(user, arg);
            var stored = user.Document.Read("deck", deckIndex.ToString());
            stored["leaderName"] = deck["leaderName"];
            stored["cardNames"] = deck["cardNames"];
            user.Document.Write("deck", deckIndex.ToString(), stored);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {deckType, leaderName, cardNames} -> {userPatch}: the content's own deck (table
        /// "contentsDeck", by deck type) gets the leader and the cards; its name stays.
        /// </summary>
        private static JObject ModifyContentsDeck(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckType = (string)arg["deckType"] ?? "";
            var stored = user.Document.Read("contentsDeck", deckType);
            if (stored == null)
            {
                throw new LogicException("INVALID_DECK_TYPE");
            }
            var deck = RequireDeck(user, arg);
            stored["leaderName"] = deck["leaderName"];
            stored["cardNames"] = deck["cardNames"];
            user.Document.Write("contentsDeck", deckType, stored);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {deckIndex, name} -> {userPatch}.
        /// </summary>
        private static JObject Rename(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckIndex = RequireDeckIndex(user, arg);
            var stored = user.Document.Read("deck", deckIndex.ToString());
            stored["name"] = RequireName(arg);
            user.Document.Write("deck", deckIndex.ToString(), stored);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        private static int RequireDeckIndex(ServerUser user, JObject arg)
        {
            var deckIndex = (int?)arg["deckIndex"] ?? -1;
            if (user.Document.Read("deck", deckIndex.ToString()) == null)
            {
                throw new LogicException("INVALID_DECK_INDEX");
            }
            return deckIndex;
        }

        private static string RequireName(JObject arg)
        {
            var name = (string)arg["name"];
            if (string.IsNullOrEmpty(name))
            {
                throw new LogicException("INVALID_NAME");
            }
            return name;
        }

        /// <summary>
        /// The leader and cards of arg as the game's rules allow a deck: at most Decks.CardCount
        /// slots (an empty name is an empty slot), each card once (INVALID_DECK), every card and the
        /// leader the user's own (NOT_OWNED_CARD, NOT_OWNED_LEADER).
        /// </summary>
        private static JObject RequireDeck(ServerUser user, JObject arg)
        {
            var leaderName = (string)arg["leaderName"];
            if (string.IsNullOrEmpty(leaderName) || user.Document.Read("leader", leaderName) == null)
            {
                throw new LogicException("NOT_OWNED_LEADER");
            }
            var cardNames = arg["cardNames"] as JArray;
            if (cardNames == null || cardNames.Count > Decks.CardCount)
            {
                throw new LogicException("INVALID_DECK");
            }
            var seen = new HashSet<string>();
            foreach (var card in cardNames)
            {
                var cardName = (string)card;
                if (string.IsNullOrEmpty(cardName))
                {
                    continue;
                }
                if (!seen.Add(cardName))
                {
                    throw new LogicException("INVALID_DECK");
                }
                if (user.Document.Read("card", cardName) == null)
                {
                    throw new LogicException("NOT_OWNED_CARD");
                }
            }
            return new JObject { ["leaderName"] = leaderName, ["cardNames"] = cardNames.DeepClone() };
        }
    }
}
