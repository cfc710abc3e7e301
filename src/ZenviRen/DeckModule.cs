using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Data;
using ZenviRen.DeckEditor;
using ZenviRen.Protocol;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The user's decks, as the server keeps them by slot, and the deck the player plays with:
    /// CurrentDeckIndex picks it among the decks of the current deck type. Each content's deck type
    /// (Laboratory_Arena, Laboratory_Roulette) has one deck of its own beside them. ScriptedDeckInfo
    /// is the deck handed to the next duel.
    /// </summary>
    public class DeckModule : Module
    {
        /// <summary>
        /// The current deck changed.
        /// </summary>
        public class UpdateCurrentDeck : MessageBase
        {
            public int Index;
            public DeckInfo DeckInfo;
        }

        /// <summary>
        /// Makes the deck of that slot the current one.
        /// </summary>
        public class ChangeCurrentDeck : MessageBase
        {
            public int Index;
        }

        /// <summary>
        /// The leader's HP in a duel: the base HP, the level's bonus and the leader's own HP. Level
        /// 0 leaves the level bonus out.
        /// </summary>
        public class GetLeaderHp : QueryBase
        {
            public string LeaderName;
            public int Level;
            public DeckType DeckType;
            public int HP;

            public GetLeaderHp(string leaderName, int level, DeckType deckType)
            {
                LeaderName = leaderName;
                Level = level;
                DeckType = deckType;
            }
        }

        const int DEFAULT_BASE_HP = 1000;

        [Injection]
        ServerDataModule serverData;
        [Injection]
        RPCModule rpc;

        public int CurrentDeckIndex { get; set; }
        public DeckType CurrentDeckType { get; private set; }
        public DeckInfo ScriptedDeckInfo { get; set; }

        public DeckInfo CurrentDeckInfo
        {
            get { return GetDeckInfo(CurrentDeckType); }
        }

        public static DeckModule GetInstance()
        {
            return GameSystem.FindModule<DeckModule>();
        }

        /// <summary>
        /// Makes the type's decks the current ones; a current slot without a deck falls back to
        /// the first deck.
        /// </summary>
        public void InitCurrentDeck(DeckType deckType)
        {
            CurrentDeckType = deckType;
            if (deckType == DeckType.Default && ReadDeck(CurrentDeckIndex) == null)
            {
                var first = ReadDecks().FirstOrDefault();
                CurrentDeckIndex = first == null ? 0 : first.deckIndex;
            }
        }

        /// <summary>
        /// The current deck of the type, a content's own deck for a content's type; null when the
        /// user has none.
        /// </summary>
        public DeckInfo GetDeckInfo(DeckType deckType)
        {
            if (deckType != DeckType.Default)
                return serverData.User == null ? null : ToDeckInfo(serverData.User.ContentsDeck.ReadByKey(deckType));
            return ToDeckInfo(ReadDeck(CurrentDeckIndex));
        }

        /// <summary>
        /// Every deck, in slot order.
        /// </summary>
        public List<DeckInfo> GetDeckInfoList()
        {
            return ReadDecks().Select(ToDeckInfo).ToList();
        }

        public int GetDeckCount()
        {
            return ReadDecks().Count;
        }

        /// <summary>
        /// Saves the deck in the slot with these cards and leader; onSuccess or onFailure runs
        /// when the server answers.
        /// </summary>
        public void SubmitDeckList(int deckIndex, List<string> cardNames, LeaderName leaderName, Action onSuccess, Action onFailure)
        {
            rpc.Deck.ModifyDeckAsync(
                deckIndex,
                leaderName,
                cardNames.Select(EnumImpl<CardName>.FromRawValue).ToList(),
                ret =>
                {
                    if (onSuccess != null)
                        onSuccess();
                },
                error =>
                {
                    UnityEngine.Debug.LogWarning("ModifyDeck failed: " + error.msg);
                    if (onFailure != null)
                        onFailure();
                });
        }

        /// <summary>
        /// Adds a deck of these cards and leader under the name, in the next free slot; onAdded
        /// runs when the server has it.
        /// </summary>
        public void AddDeckList(List<string> cardNames, string name, LeaderName leaderName, Action onAdded = null)
        {
            rpc.Deck.AddDeckAsync(
                name,
                leaderName,
                cardNames.Select(EnumImpl<CardName>.FromRawValue).ToList(),
                ret =>
                {
                    if (onAdded != null)
                        onAdded();
                },
                error => UnityEngine.Debug.LogWarning("AddDeck failed: " + error.msg));
        }

        [Handler]
        void OnHandle(ChangeCurrentDeck msg)
        {
            CurrentDeckIndex = msg.Index;
            new UpdateCurrentDeck { Index = CurrentDeckIndex, DeckInfo = CurrentDeckInfo }.Dispatch();
        }

        [Handler]
        bool OnHandle(GetLeaderHp msg)
        {
            var leaderData = LeaderDataRepository.Find(msg.LeaderName);
            if (leaderData == null)
                return false;

            int levelHpBonus = msg.Level <= 0 ? 0 : LevelBonusTableData.LevelBonusTable[msg.Level].BonusHp;
            msg.HP = CommonConstants.GetOrDefault("LeaderHpDefault", DEFAULT_BASE_HP) + levelHpBonus + leaderData.DefaultHp;
            return true;
        }

        List<DeckRow> ReadDecks()
        {
            if (serverData.User == null)
                return new List<DeckRow>();
            return serverData.User.Deck.ReadAll().OrderBy(row => row.deckIndex).ToList();
        }

        DeckRow ReadDeck(int index)
        {
            return serverData.User == null ? null : serverData.User.Deck.ReadByKey(index);
        }

        /// <summary>
        /// The deck with each card at the level the user has it.
        /// </summary>
        DeckInfo ToDeckInfo(DeckRow row)
        {
            if (row == null)
                return null;

            var cards = new List<CardInfo>();
            foreach (var cardName in row.cardNames ?? new List<CardName>())
            {
                var card = serverData.User.Card.ReadByKey(cardName);
                cards.Add(new CardInfo(cardName.RawValue, card == null ? 1 : card.level));
            }
            return new DeckInfo(row.name, row.leaderName == null ? null : row.leaderName.RawValue, cards);
        }
    }
}
