/*
 * Default deck editor setup: which filters and buttons the editor shows, how the binder and leader
 * lists are built from the player's owned cards and leaders, and how filter and sort choices are
 * kept in PlayerPrefs. The storage keys begin with DeckType, so a subclass that overrides it keeps
 * its own saved settings.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI;
using EvtaRel.Data;
using Melvezo;
using SELRINOR.Network;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace ZenviRen.DeckEditor
{
    public class DeckEditorHelper : IDeckEditorHelper
    {
        /// <summary>
        /// All six filters and all three action buttons are enabled, and subclasses can change them
        /// through the protected setters.
        /// </summary>
        public DeckEditorHelper()
        {
            var filterType = new List<FilterType>
            {
                FilterType.Cost,
                FilterType.Rarity,
                FilterType.Level,
                FilterType.CardType,
                FilterType.Ability,
                FilterType.Season
            };
            UsedFilterList = filterType;

            ViewUpgradeButton = true;
            ViewDecomposeButton = true;
            VIewGetInfoButton = true;
        }

        public virtual DeckType DeckType
        {
            get { return DeckType.Default; }
        }

        public virtual List<FilterType> UsedFilterList { get; protected set; }
        public bool ViewUpgradeButton { get; protected set; }
        public bool ViewDecomposeButton { get; protected set; }
        public bool VIewGetInfoButton { get; protected set; }

        public virtual List<CardElement> GetBinderList()
        {
            var cardModule = GameSystem.FindModule<CardModule>();
            var reddotModule = GameSystem.FindModule<ReddotIndicatorModule>();

            var list = new List<CardElement>();
            // i counts entries in the order GetAllCards yields them, so each element's index is
            // its position in the returned list.
            var i = 0;
            foreach (var row in cardModule.GetAllCards())
            {
                var cardName = row.cardName.RawValue;
                var statusAboutAcquirable = reddotModule.GetCardIndicatorStatus(cardName);
                var cardData = CardDataRepository.GetCardData(cardName);
                var requiredGold = CardLevelUpRepository.GetRequiredGold(cardData.rarity, row.level);

                // The acquire flag also raises the level-up flag. Because of the short-circuit,
                // the enhance check, which weighs the gold needed for this rarity and level, runs
                // only when the acquire flag is off.
                var statusAboutLevelUp = statusAboutAcquirable || reddotModule.GetCardEnhanceIndicatorStatus(row.cardName.RawValue, requiredGold);
                list.Add(new CardElement(row, i, statusAboutAcquirable, statusAboutLevelUp));
                ++i;
            }

            return list;
        }

        public virtual List<LeaderData> GetLeaderList()
        {
            var serverData = GameSystem.FindModule<ServerDataModule>();
            var list = new List<LeaderData>();

            foreach (var leader in serverData.User.Leader.ReadAll())
            {
                // One LeaderData per owned leader, looked up by its name.
                list.Add(LeaderDataRepository.Find(leader.leaderName.RawValue));
            }

            return list;
        }

        public virtual void SaveFilterData(FilterData filterData)
        {
            // The key is the deck type's name plus a suffix, such as Default_FilterData.
            // PlayerPrefs.Save writes it out at once instead of waiting for the application to
            // quit.
            var key = DeckType.ToString() + "_FilterData";
            var rawJsonData = SerializeAllFields.ConvertToJson(filterData, true);
            PlayerPrefs.SetString(key, rawJsonData);
            PlayerPrefs.Save();
        }

        public virtual FilterData LoadFilterData()
        {
            var key = DeckType.ToString() + "_FilterData";
            if (!PlayerPrefs.HasKey(key))
            {
                // Null means nothing has been saved for this deck type yet.
                return null;
            }
            var rawJsonData = PlayerPrefs.GetString(key);

            var filterData = JsonConvert.DeserializeObject<FilterData>(rawJsonData);

            return filterData;
        }

        public void SaveSortData(SortType sortType)
        {
            var key = DeckType.ToString() + "_SortType";
            PlayerPrefs.SetInt(key, (int)sortType);
            PlayerPrefs.Save();
        }

        public SortType LoadSortData()
        {
            var key = DeckType.ToString() + "_SortType";
            // Falls back to Rarity, the binder's own default, when nothing is saved. The enum is
            // stored as its int, so reordering SortType changes the meaning of saved values.
            return (SortType)PlayerPrefs.GetInt(key, (int)SortType.Rarity);
        }
    }
}
