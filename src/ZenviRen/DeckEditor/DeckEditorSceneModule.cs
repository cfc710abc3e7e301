/*
 * OnRegistered loads the saved sort and filter and the binder from the helper, sets up the
 * containers and loads the current deck. LoadDeck maps each card name to a binder element. The
 * handlers then edit the shared binderList and deckList in place: they keep each element's
 * IsInDeck flag in step with the slots, tell the UI about each changed slot or binder card, and
 * end with SubmitDeck. Deck switching goes out as DeckModule.ChangeCurrentDeck and comes back as
 * UpdateCurrentDeck, which reloads through LoadDeck. Handlers read binderList, deckList and
 * filterData, which only OnRegistered first fills, so registration must come before any message.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;

namespace ZenviRen.DeckEditor
{
    /// <summary>
    /// The deck editor, state DeckEditor: the user's cards in the binder and the current deck's
    /// twelve slots and leader. Every change to the deck is saved to the server at once; the other
    /// decks are picked, made, copied, renamed and deleted through the server too, and DeckModule
    /// reads them back from the user's data. The scene's UI (DeckEditorUI, DeckContainer,
    /// BinderContainer and the popups) talks with it by messages only.
    /// </summary>
    public class DeckEditorSceneModule : Module
    {
        /// <summary>
        /// The binder's cards as filtered and sorted now; TotalCardCount is every card the user has.
        /// </summary>
        public class ChangeBinder : MessageBase
        {
            public List<CardElement> CardElementList;
            public int TotalCardCount;
        }

        /// <summary>
        /// The deck's slots, null for an empty one.
        /// </summary>
        public class ChangeDeck : MessageBase
        {
            public string DeckName;
            /// <summary>
            /// This is the module's own deckList, not a copy, so slot edits made through SetSlot
            /// show up in it until LoadDeck or the deck-code handler replaces the list.
            /// </summary>
            public List<CardElement> CardElemList;
        }

        public class ChangeDeckName : MessageBase
        {
            /// <summary>
            /// Always a real deck index: the rename handler turns -1 into deckIndex before sending.
            /// </summary>
            public int Index;
            public string DeckName;
        }

        public class ChangeLeader : MessageBase
        {
            public string LeaderName;
            /// <summary>
            /// Comes from the DeckModule.GetLeaderHp query at the user's level, or at level 0 when
            /// the level can't be read.
            /// </summary>
            public int LeaderHP;
            /// <summary>
            /// False on the first load, true when the deck is switched or a leader is picked.
            /// </summary>
            public bool PlayVoice;
        }

        public class CallLeaderSelectPopup : MessageBase
        {
            public string CurrentLeaderName;
        }

        public class ViewButtons : QueryBase
        {
            [QueryReply]
            public bool ViewUpgradeButton;
            [QueryReply]
            public bool ViewDecomposeButton;
            [QueryReply]
            public bool VIewGetInfoButton;
        }

        public class GetUsedFilterList : QueryBase
        {
            [QueryReply]
            public List<FilterType> UsedFilterList;
        }

        /// <summary>
        /// The cards' seasons, oldest first.
        /// </summary>
        public class GetSeasonList : QueryBase
        {
            [QueryReply]
            public List<string> SeasonList;
        }

        [Injection]
        DeckModule deckModule;
        [Injection]
        ServerDataModule serverData;
        [Injection]
        RPCModule rpc;

        /// <summary>
        /// Supplies the deck type, binder elements, leaders, saved sort and filter, and which
        /// buttons are shown, so one module serves both the default deck and content decks.
        /// </summary>
        readonly IDeckEditorHelper helper;

        /// <summary>
        /// Every owned card. AddToDeck indexes this list with an element's Index, so each element's
        /// Index must equal its position here; the filtered, sorted view is always built on a copy.
        /// </summary>
        List<CardElement> binderList;
        /// <summary>
        /// After LoadDeck it has exactly VALID_CARD_COUNT entries, null for empty slots. Lookups
        /// skip elements already marked IsInDeck, so one element sits in at most one slot.
        /// </summary>
        List<CardElement> deckList;
        /// <summary>
        /// The current deck's position among the user's decks; it is taken from DeckModule on every
        /// LoadDeck.
        /// </summary>
        int deckIndex;
        string leaderName;

        SortType sortType;
        FilterData filterData;

        public DeckEditorSceneModule(IDeckEditorHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// The sort, filter and binder must be loaded before LoadDeck, because LoadDeck ends with
        /// DispatchBinder, which reads all three.
        /// </summary>
        public override void OnRegistered()
        {
            base.OnRegistered();

            sortType = helper.LoadSortData();
            filterData = helper.LoadFilterData();
            binderList = helper.GetBinderList();

            var reddotModule = GameSystem.FindModule<ReddotIndicatorModule>();
            new DeckContainer.Initialize
            {
                DeckType = helper.DeckType,
                IsNewLeader = reddotModule.IndicatorData.NewLeaders.Count > 0,
            }.Dispatch();
            new BinderContainer.Initialize { SortType = sortType, FilterData = filterData }.Dispatch();

            // Must run before CurrentDeckInfo and CurrentDeckIndex are read by LoadDeck.
            deckModule.InitCurrentDeck(helper.DeckType);
            LoadDeck(deckModule.CurrentDeckInfo, false);
        }

        /// <summary>
        /// Puts the deck in the slots: each card is the binder's element of that name.
        /// </summary>
        void LoadDeck(DeckInfo deckInfo, bool playVoice)
        {
            deckIndex = deckModule.CurrentDeckIndex;
            leaderName = deckInfo.LeaderCard;

            // The flags are cleared first so the Find below can match a card again. If the deck
            // lists card A twice but the binder holds one A element, the first slot takes it and
            // the second slot stays null.
            binderList.ForEach(element => element.IsInDeck = false);
            deckList = new List<CardElement>();
            for (int i = 0; i < DeckValidHelper.VALID_CARD_COUNT; i++)
            {
                // A deck with fewer cards is padded with empty slots; cards past VALID_CARD_COUNT
                // are dropped.
                var cardName = i < deckInfo.Cards.Count ? deckInfo.Cards[i].CardName : null;
                var element = cardName.IsNullOrEmpty() ? null : binderList.Find(card => card.CardData.name == cardName && !card.IsInDeck);
                if (element != null)
                    element.IsInDeck = true;
                deckList.Add(element);
            }

            DispatchLeader(playVoice);
            new ChangeDeck { DeckName = deckInfo.GetDisplayName(), CardElemList = deckList }.Dispatch();
            DispatchBinder();
            DispatchDeckValid();
        }

        void DispatchLeader(bool playVoice)
        {
            // TryRead can return null, and level 0 is used then.
            var levelAndExp = serverData.User.LevelAndExp.TryRead();
            var leaderHp = new DeckModule.GetLeaderHp(leaderName, levelAndExp == null ? 0 : levelAndExp.level, helper.DeckType);
            leaderHp.Query();
            new ChangeLeader { LeaderName = leaderName, LeaderHP = leaderHp.HP, PlayVoice = playVoice }.Dispatch();
        }

        void DispatchBinder()
        {
            // Filtering and sorting work on a copy so binderList keeps the order that Index relies
            // on. FilterCardList takes the list by ref and may replace it.
            var list = new List<CardElement>(binderList);
            if (filterData != null && filterData.UseFilter)
                CardListHelper.FilterCardList(ref list, filterData, element => element.CardData);
            CardListHelper.SortCardList(list, sortType, element => element.CardData, true);
            new ChangeBinder { CardElementList = list, TotalCardCount = binderList.Count }.Dispatch();
        }

        void DispatchDeckValid()
        {
            new DeckValidHelper.UpdateDeckValid
            {
                // Empty slots go in as empty strings, so the name list stays as long as the slot
                // list.
                DeckValidType = DeckValidHelper.GetDeckValidType(GetDeckCardNames(), helper.DeckType),
                ValidCount = DeckValidHelper.VALID_CARD_COUNT,
                CurrentCount = deckList.Count(element => element != null),
            }.Dispatch();
        }

        List<string> GetDeckCardNames()
        {
            // An empty slot becomes an empty string so the positions match the slots. SubmitDeck
            // turns each string into a CardName from its raw value.
            return deckList.Select(element => element == null ? string.Empty : element.CardData.name).ToList();
        }

        /// <summary>
        /// Only sets the slot and tells the UI about it; the caller keeps IsInDeck and the binder
        /// display in step.
        /// </summary>
        void SetSlot(int slotIndex, CardElement element)
        {
            deckList[slotIndex] = element;
            new DeckEditorMessage.UpdateDeckCard { SlotIndex = slotIndex, CardElement = element }.Dispatch();
        }

        /// <summary>
        /// Saves the current deck as it is in the slots: a content's deck type saves the content's
        /// own deck.
        /// </summary>
        void SubmitDeck()
        {
            // Validity is re-sent on every save, so every editing handler that ends in SubmitDeck
            // also refreshes it.
            DispatchDeckValid();
            var leader = EnumImpl<LeaderName>.FromRawValue(leaderName);
            var cardNames = GetDeckCardNames().Select(EnumImpl<CardName>.FromRawValue).ToList();
            // Content decks are saved by the deck type's name. The default deck is saved at
            // deckIndex. Success replies are ignored, and a failure only logs a warning, so the
            // local slots keep their edits either way.
            if (helper.DeckType != DeckType.Default)
            {
                rpc.Deck.ModifyContentsDeckAsync(helper.DeckType.ToString(), leader, cardNames,
                    ret => { },
                    error => Debug.LogWarning("ModifyContentsDeck failed: " + error.msg));
                return;
            }
            rpc.Deck.ModifyDeckAsync(
                deckIndex,
                leader,
                cardNames,
                ret => { },
                error => Debug.LogWarning("ModifyDeck failed: " + error.msg));
        }

        /// <summary>
        /// A binder card goes into the slot (-1: the first empty one), replacing the card there; a
        /// deck card swaps places with the slot's card.
        /// </summary>
        [Handler]
        void OnHandle(DeckEditorMessage.AddToDeck msg)
        {
            // msg.CardIndex is a binder position, not a slot.
            var element = binderList[msg.CardIndex];
            // A slot of 0 or more means the card is already in the deck, so it is moved rather
            // than added.
            var fromSlot = deckList.IndexOf(element);
            var toSlot = msg.SlotIndex;

            if (fromSlot >= 0)
            {
                // Dropping a deck card with no target, or onto its own slot, changes nothing and
                // saves nothing.
                if (toSlot < 0 || toSlot == fromSlot)
                    return;
                // The other card may be null. For example, the card in slot 2 dropped on empty
                // slot 5 leaves slot 2 empty and fills slot 5.
                var other = deckList[toSlot];
                SetSlot(fromSlot, other);
                SetSlot(toSlot, element);
            }
            else
            {
                // -1 picks the first empty slot. When the deck is full there is none and the drop
                // is ignored.
                if (toSlot < 0)
                    toSlot = deckList.IndexOf(null);
                if (toSlot < 0)
                    return;

                // A card that is replaced goes back to the binder, and its binder entry is
                // redrawn.
                var replaced = deckList[toSlot];
                if (replaced != null)
                {
                    replaced.IsInDeck = false;
                    new DeckEditorMessage.UpdateBinderCard { CardElement = replaced }.Dispatch();
                }

                element.IsInDeck = true;
                SetSlot(toSlot, element);
                new DeckEditorMessage.UpdateBinderCard { CardElement = element }.Dispatch();
            }

            SubmitDeck();
        }

        [Handler]
        void OnHandle(DeckEditorMessage.RemoveFromDeck msg)
        {
            // This matches the element's Index, which is a binder position, and finds the slot
            // holding that card.
            var slotIndex = deckList.FindIndex(element => element != null && element.Index == msg.CardIndex);
            if (slotIndex < 0)
                return;

            var removed = deckList[slotIndex];
            removed.IsInDeck = false;
            SetSlot(slotIndex, null);
            new DeckEditorMessage.UpdateBinderCard { CardElement = removed }.Dispatch();

            SubmitDeck();
        }

        /// <summary>
        /// From the detail popup: into the first empty slot, or the slot the player picks when the
        /// deck is full.
        /// </summary>
        [Handler]
        void OnHandle(DeckEditorDetailCardPopup.ClickedAddToDeck msg)
        {
            // An empty slot means the card can be placed directly; otherwise the player chooses
            // the slot to replace.
            if (deckList.Contains(null))
                new DeckEditorMessage.AddToDeck { SlotIndex = -1, CardIndex = msg.CardElement.Index }.Dispatch();
            else
                new ModalModule.OpenCardAddToDeckPopup { CardElement = msg.CardElement }.Dispatch();
        }

        /// <summary>
        /// The deck of a deck code: its cards that the user has, in the code's order.
        /// </summary>
        [Handler]
        void OnHandle(DeckEditorMessage.AddDeckByDeckCode msg)
        {
            var allCards = CardDataRepository.GetAllCard();
            binderList.ForEach(element => element.IsInDeck = false);
            // The whole deck is rebuilt from empty slots; the leader is kept.
            deckList = Enumerable.Repeat<CardElement>(null, DeckValidHelper.VALID_CARD_COUNT).ToList();

            var slotIndex = 0;
            // IDs are matched by uniqueId. Cards the user lacks are skipped and later ones move
            // up: IDs x, y, z with y not owned fill slots 0 and 1 with x and z. IDs past the last
            // slot are ignored.
            foreach (var id in msg.CardIDList)
            {
                var cardData = allCards.Find(card => card.uniqueId == id);
                var element = cardData == null ? null : binderList.Find(card => card.CardData.name == cardData.name && !card.IsInDeck);
                if (element == null || slotIndex >= deckList.Count)
                    continue;
                element.IsInDeck = true;
                deckList[slotIndex++] = element;
            }

            new ChangeDeck { DeckName = deckModule.CurrentDeckInfo.GetDisplayName(), CardElemList = deckList }.Dispatch();
            DispatchBinder();
            // SubmitDeck also sends the validity update that this handler doesn't send itself.
            SubmitDeck();
        }

        [Handler]
        void OnHandle(DeckContainer.AutoCompleteDeck msg)
        {
            var autoComplete = new DeckAutoCompleteHelper();
            // The helper is handed deckList itself, and that same list is then shown and saved, so
            // its picks must land in it.
            autoComplete.ChoiceCardList(binderList, deckList, helper.DeckType);
            autoComplete.MakeDeck();

            new ChangeDeck { DeckName = deckModule.CurrentDeckInfo.GetDisplayName(), CardElemList = deckList }.Dispatch();
            DispatchBinder();
            SubmitDeck();
        }

        [Handler]
        void OnHandle(CardSortPopup.Sort msg)
        {
            sortType = msg.SortType;
            // Saving through the helper keeps the choice per deck type; only the binder is
            // re-sent, and the deck is left as it is.
            helper.SaveSortData(sortType);
            DispatchBinder();
        }

        [Handler]
        void OnHandle(CardFilterPopup.ApplyFilter msg)
        {
            filterData = msg.FilterData;
            helper.SaveFilterData(filterData);
            DispatchBinder();
        }

        [Handler]
        void OnHandle(CallLeaderSelectPopup msg)
        {
            new ModalModule.OpenLeaderSelectPopup
            {
                DeckType = helper.DeckType,
                CurrentLeaderName = msg.CurrentLeaderName,
                LeaderDataList = helper.GetLeaderList(),
            }.Dispatch();
        }

        [Handler]
        void OnHandle(LeaderScrollItem.SelectLeader msg)
        {
            // The new leader is saved at once along with the current slots.
            leaderName = msg.LeaderName;
            DispatchLeader(true);
            SubmitDeck();
        }

        /// <summary>
        /// After a level-up: the cards again from the user's data, and the card's detail shown.
        /// </summary>
        [Handler]
        void OnHandle(DeckEditorMessage.UpdateCardAndOpenDetailPopup msg)
        {
            // ReloadCard must come first: it replaces binderList, and DispatchBinder then shows
            // the new elements.
            var element = ReloadCard(msg.CardName);
            DispatchBinder();

            var slotQuery = new BinderContainer.GetBinderCardSlot { CardName = msg.CardName };
            // If the binder has no slot for the card, the popup starts from the origin.
            var startPosition = slotQuery.Query() ? slotQuery.BinderCardSlot.transform.position : Vector3.zero;
            new ModalModule.OpenDeckEditorDetailCardPopup { CardElement = element, StartPosition = startPosition }.Dispatch();
        }

        [Handler]
        void OnHandle(DeckEditorMessage.UpdateCard msg)
        {
            var element = ReloadCard(msg.CardName);
            DispatchBinder();
            new DeckEditorDetailCardPopup.Update
            {
                CardElement = element,
                IsCardEnhanceIndicator = element.HasIndicator,
                IsCardNewIndicator = element.IsNewCard,
            }.Dispatch();
        }

        /// <summary>
        /// The binder made again from the user's cards, the deck's slots holding the new elements;
        /// the card's slot, if it is in the deck, is shown anew.
        /// </summary>
        CardElement ReloadCard(string cardName)
        {
            // Names are taken before binderList is replaced, because the old elements are dropped
            // with it.
            var deckNames = GetDeckCardNames();
            binderList = helper.GetBinderList();
            for (int i = 0; i < deckList.Count; i++)
            {
                // Each slot gets the new element of its card name, so the slots hold the same
                // cards as before the reload.
                var element = deckNames[i].IsNullOrEmpty() ? null : binderList.Find(card => card.CardData.name == deckNames[i]);
                if (element != null)
                    element.IsInDeck = true;
                deckList[i] = element;
            }

            // Only the first slot holding the reloaded card is sent to the UI again.
            var slotIndex = deckNames.IndexOf(cardName);
            if (slotIndex >= 0)
                SetSlot(slotIndex, deckList[slotIndex]);
            // Null when the reloaded list has no card of that name.
            return binderList.Find(card => card.CardData.name == cardName);
        }

        [Handler]
        bool OnHandle(ViewButtons msg)
        {
            msg.ViewUpgradeButton = helper.ViewUpgradeButton;
            msg.ViewDecomposeButton = helper.ViewDecomposeButton;
            msg.VIewGetInfoButton = helper.VIewGetInfoButton;
            return true;
        }

        [Handler]
        bool OnHandle(GetUsedFilterList msg)
        {
            msg.UsedFilterList = helper.UsedFilterList;
            return true;
        }

        [Handler]
        bool OnHandle(GetSeasonList msg)
        {
            // The first character is removed and the rest is ordered as a number, so seasons
            // numbered 2 and 10 come out as 2 then 10, not in text order.
            msg.SeasonList = CardDataRepository.GetAllCard()
                .Select(card => card.season)
                .Where(season => !season.IsNullOrEmpty())
                .Distinct()
                .OrderBy(season => season.Remove(0, 1).ToInt())
                .ToList();
            return true;
        }

        #region Decks
        [Handler]
        void OnHandle(DeckSelectDropdownPopup.SelectDeck msg)
        {
            // The deck is not loaded here; LoadDeck runs when DeckModule answers with
            // UpdateCurrentDeck.
            new DeckModule.ChangeCurrentDeck { Index = msg.Index }.Dispatch();
        }

        [Handler]
        void OnHandle(DeckSelectDetailItem.SelectDeck msg)
        {
            new DeckModule.ChangeCurrentDeck { Index = msg.Index }.Dispatch();
        }

        [Handler]
        void OnHandle(DeckModule.UpdateCurrentDeck msg)
        {
            // The leader's voice plays because the player picked the deck.
            LoadDeck(msg.DeckInfo, true);
        }

        /// <summary>
        /// A new empty deck with the current leader, named after it, becomes the current deck.
        /// </summary>
        [Handler]
        void OnHandle(DeckSelectDropdownPopup.CreateNewDeck msg)
        {
            // Every slot is a CardName made from an empty raw value, and the deck is named after
            // the leader.
            var emptySlots = Enumerable.Repeat(EnumImpl<CardName>.FromRawValue(string.Empty), DeckValidHelper.VALID_CARD_COUNT).ToList();
            // On success the new deck becomes current by the index the server returns.
            rpc.Deck.AddDeckAsync(leaderName, EnumImpl<LeaderName>.FromRawValue(leaderName), emptySlots,
                ret => new DeckModule.ChangeCurrentDeck { Index = ret.deckIndex }.Dispatch(),
                error => Debug.LogWarning("AddDeck failed: " + error.msg));
        }

        [Handler]
        void OnHandle(DeckSelectDetailItem.CopyDeck msg)
        {
            // The copy keeps the source's name, leader and cards, null card names going in as
            // empty. The current deck stays as it is; the list popup is refreshed before
            // OnComplete runs.
            var source = deckModule.GetDeckInfoList()[msg.Index];
            rpc.Deck.AddDeckAsync(source.DeckName, EnumImpl<LeaderName>.FromRawValue(source.LeaderCard),
                source.Cards.Select(card => EnumImpl<CardName>.FromRawValue(card.CardName ?? string.Empty)).ToList(),
                ret =>
                {
                    DispatchDeckList();
                    if (msg.OnComplete != null)
                        msg.OnComplete();
                },
                error => Debug.LogWarning("AddDeck failed: " + error.msg));
        }

        [Handler]
        void OnHandle(DeckContainer.DeleteDeck msg)
        {
            // The button on the deck container always deletes the current deck.
            DeleteDeck(deckIndex);
        }

        [Handler]
        void OnHandle(DeckSelectDetailItem.DeleteDeck msg)
        {
            DeleteDeck(msg.Index);
        }

        /// <summary>
        /// The decks after the deleted one move up a slot; the current deck stays the same deck, or
        /// becomes the one before it when it is the deleted one.
        /// </summary>
        void DeleteDeck(int index)
        {
            rpc.Deck.DeleteDeckAsync(index,
                ret =>
                {
                    // The current index is worked out against the old list. With deckIndex 3:
                    // deleting 1 or 3 gives 2, deleting 5 keeps 3, and deleting 0 while at 0 stays
                    // 0.
                    var current = index <= deckIndex ? Mathf.Max(0, deckIndex - 1) : deckIndex;
                    new DeckModule.ChangeCurrentDeck { Index = current }.Dispatch();
                    // The list is sent after the change is dispatched, and it reads the index from
                    // DeckModule.
                    DispatchDeckList();
                },
                error => Debug.LogWarning("DeleteDeck failed: " + error.msg));
        }

        /// <summary>
        /// Index -1 is the current deck.
        /// </summary>
        [Handler]
        void OnHandle(ChangeDeckNamePopup.ChangeDeckName msg)
        {
            // -1 is turned into the current deck's index, and that index is what the rename
            // message carries.
            var index = msg.Index < 0 ? deckIndex : msg.Index;
            rpc.Deck.RenameAsync(index, msg.DeckName,
                ret => new ChangeDeckName { Index = index, DeckName = msg.DeckName }.Dispatch(),
                error => Debug.LogWarning("Rename failed: " + error.msg));
        }

        /// <summary>
        /// Deck names and the current index both come from DeckModule, not from this module's
        /// fields.
        /// </summary>
        void DispatchDeckList()
        {
            new DeckSelectDetailPopup.UpdateData
            {
                DeckInfoList = deckModule.GetDeckInfoList(),
                CurrentDeckIndex = deckModule.CurrentDeckIndex,
            }.Dispatch();
        }
        #endregion
    }
}
