/*
 * Holds the data for one collection entry in a scroll list: its type, name and localization keys,
 * its cards, the names of found and owned cards, and its progress rewards with their image.
 */
namespace ZenviRen.UI
{
    using Melvezo;
    using System.Collections.Generic;
    using System;
    using ZenviRen.UI.StateSelector;
    using UnityEngine;
    using UnityEngine.UI;
    using ZenviRen.Protocol;
    using DG.Tweening;
    using EvtaRel.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.UI.DeckEditor;
    using ZenviRen.Sound;

    public class CollectionsScrollData : IScrollItemData
    {
        /// <summary>
        /// Settable flag carried with the entry for the list that displays it.
        /// </summary>
        public bool Toggle { get; set; }
        public CollectionType Type { get; set; }

        public string Name { get; set; }
        public string DisplayNameKey { get; set; }
        public string TeamDescriptionKey { get; set; }

        public List<CardData> CardDataList { get; set; }
        /// <summary>
        /// These hold card names, unlike CardDataList, which holds full card data.
        /// </summary>
        public List<string> FindCardNameList { get; set; }
        public List<string> HaveCardNameList { get; set; }

        public ProgressRewardData Rewards { get; set; }
        public string RewardImage { get; set; }
    }
}
