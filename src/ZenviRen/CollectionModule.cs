/*
 * Builds the card book's lists and reward badges from the collection data and the cards the user
 * owns. Changing the tab or the sort order stores the choice and rebuilds everything through
 * UpdateCollections. Taking a reward calls the server and rebuilds on success. MakeScrollData
 * turns one collection into its row data, and IsAcquirable compares the user's ProgressRewardRow
 * with that data to tell whether a reward is waiting. The special-mission handlers use the same
 * IsAcquirable. Each rebuild recomputes all three tab badges.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Protocol;
using ZenviRen.UI;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The card book (state CardBook): lists the collections of the chosen tab with the cards the
    /// user owns and has seen, sorted as chosen, and tells which collection rewards wait. A
    /// collection's reward comes once all its cards are owned.
    /// </summary>
    public partial class CollectionModule : Module
    {
        [Injection]
        ServerDataModule serverData;

        [Injection]
        CardModule cardModule;

        /// <summary>
        /// The book opens on the team tab sorted by rarity until the UI reports a tab or sort
        /// change.
        /// </summary>
        CollectionType currentType = CollectionType.TeamCard;
        SortType sortType = SortType.Rarity;

        public override void OnRegistered()
        {
            // The badges are set at registration, before any tab is opened; with no user yet, each
            // of them reads false.
            new CardBookUI.Initialize
            {
                HasNotReceivedTeamReward = HasNotReceivedReward(CollectionType.TeamCard),
                HasNotReceivedMinionReward = HasNotReceivedReward(CollectionType.Minion),
                HasNotReceivedSeasonReward = HasNotReceivedReward(CollectionType.SeasonCard),
            }.Dispatch();
        }

        /// <summary>
        /// A reward is left to take when the next one's step, past the last one taken, is reached.
        /// </summary>
        public bool IsAcquirable(ProgressRewardRow row, ProgressRewardData rewards, int current)
        {
            if (rewards == null)
                return false;
            // A missing row counts as no reward taken yet.
            var lastReward = row != null ? row.lastReward : 0;
            // A period splits max into steps; without one, max is the only step. For example, max
            // 10, period 3 and lastReward 3 give next 6, acquirable once current reaches 6. With
            // lastReward 9, next is 12, past max, so nothing waits.
            var next = lastReward + (rewards.period ?? rewards.max);
            return next <= rewards.max && next <= current;
        }

        [Handler]
        void OnHandle(CardBookUI.ChangeTab msg)
        {
            currentType = msg.Type;
            UpdateCollections();
        }

        [Handler]
        void OnHandle(CardSortPopup.Sort msg)
        {
            sortType = msg.SortType;
            UpdateCollections();
        }

        /// <summary>
        /// Takes the collection's reward from the server, then shows the collections again.
        /// </summary>
        [Handler]
        void OnHandle(CollectionRewardItem.RequestReward msg)
        {
            // On success the item is updated by name before the full rebuild. A failure is only
            // logged and the lists stay as they were.
            GameSystem.FindModule<RPCModule>().Collection.ReceiveCardRewardAsync(msg.Name,
                result =>
                {
                    new CollectionsScrollItem.UpdateScrollItem { Name = msg.Name }.Dispatch();
                    UpdateCollections();
                },
                error =>
                {
                    Trace.Error("ReceiveCardRewardAsync is Failed:" + error.msg);
                });
        }

        void UpdateCollections()
        {
            // Rows are built with the current sort order, so a sort change reorders the cards
            // inside each collection.
            var dataList = CollectionsOf(currentType).Select(MakeScrollData).ToList();
            var team = HasNotReceivedReward(CollectionType.TeamCard);
            var minion = HasNotReceivedReward(CollectionType.Minion);
            var season = HasNotReceivedReward(CollectionType.SeasonCard);

            if (currentType == CollectionType.Minion)
            {
                // The minion tab also has one reward over all its collections. Its max is the
                // total card count and its progress is the owned names of every row, so a card
                // listed in two minion collections counts in both.
                var haveCards = dataList.SelectMany(data => data.HaveCardNameList).ToList();
                new CardBookUI.UpdateMinionCollections
                {
                    SortType = sortType,
                    DataList = dataList,
                    HasNotReceivedTeamReward = team,
                    HasNotReceivedMinionReward = minion,
                    HasNotReceivedSeasonReward = season,
                    MinionRewardData = new CardBookUI.MinionRewardData
                    {
                        Name = CollectionType.Minion.ToString(),
                        Rewards = new ProgressRewardData { max = dataList.Sum(data => data.CardDataList.Count) },
                        HaveCardNameList = haveCards,
                    },
                }.Dispatch();
            }
            else
            {
                new CardBookUI.UpdateCollections
                {
                    SortType = sortType,
                    DataList = dataList,
                    HasNotReceivedTeamReward = team,
                    HasNotReceivedMinionReward = minion,
                    HasNotReceivedSeasonReward = season,
                }.Dispatch();
            }
        }

        IEnumerable<Data.CollectionData> CollectionsOf(CollectionType type)
        {
            // The sequence follows the dictionary's values order, and the special missions pick
            // collections by their position in it.
            return CollectionDataRepository.CollectionDictionary.Values.Where(collection => collection.Type == type);
        }

        CollectionsScrollData MakeScrollData(Data.CollectionData collection)
        {
            // Names with no card data are dropped, so max and every list count only cards that
            // have data.
            var cards = collection.CardNameList.Select(name => CardDataRepository.GetCardData(name)).Where(card => card != null).ToList();
            CardListHelper.SortCardList(cards, sortType, card => card, false);
            var names = cards.Select(card => card.name).ToList();
            // For a collection named A, the display key is Text/CardBook/Collection/A and the
            // description key adds /Description. The owned and seen lists keep the sorted order
            // because they filter the sorted names.
            return new CollectionsScrollData
            {
                Type = collection.Type,
                Name = collection.Name,
                DisplayNameKey = $"Text/CardBook/Collection/{collection.Name}",
                TeamDescriptionKey = $"Text/CardBook/Collection/{collection.Name}/Description",
                CardDataList = cards,
                HaveCardNameList = names.Where(name => cardModule.GetCard(name) != null).ToList(),
                FindCardNameList = names.Where(name => cardModule.GetSeenCard(name) != null).ToList(),
                Rewards = new ProgressRewardData { max = cards.Count },
            };
        }

        bool HasNotReceivedReward(CollectionType type)
        {
            if (serverData.User == null)
                return false;
            // Each collection's row is built in full, sorting included, and the search stops at
            // the first collection with a waiting reward.
            return CollectionsOf(type).Any(collection =>
            {
                var data = MakeScrollData(collection);
                return IsAcquirable(serverData.User.ProgressRewardRow.ReadByKey(collection.Name), data.Rewards, data.HaveCardNameList.Count);
            });
        }
    }
}
