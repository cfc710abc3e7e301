/*
 * Popup listing card request rows, driven by Show, Update and Hide messages. Show keeps the popup
 * invisible for one frame, then builds rarity slots for the guild level, applies sort, filter and
 * list, and opens. Update reapplies only the sort, filter and list. The sort and filter buttons
 * dispatch modal popups seeded with the stored sort type and filter data. Reset dispatches a
 * cleared filter.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public partial class RequestCardListPopup : BasePopup
    {
        /// <summary>
        /// Guild level decides which rarity slots Initialize builds. The remaining fields go
        /// through SetData exactly as in Update.
        /// </summary>
        public class Show : MessageBase
        {
            public int GuildLevel;
            public SortType SortType;
            public FilterData FilterData;
            public List<RequestCardScrollData> DataList;
        }

        /// <summary>
        /// Refreshes labels and the scroll list without rebuilding the rarity slots.
        /// </summary>
        public class Update : MessageBase
        {
            public SortType SortType;
            public FilterData FilterData;
            public List<RequestCardScrollData> DataList;
        }

        public class Hide : MessageBase
        {
        }

        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./SortButton")]
        private Button sortButton;

        [SceneObject("./SortButton/Text")]
        private Text sortButtonText;

        [SceneObject("./FilterButton")]
        private Button filterButton;

        [SceneObject("./FilterButton/Text")]
        private Text filterButtonText;

        [SceneObject("./RequestCardGroup")]
        private Transform requestCardGroup;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./Button_Reset")]
        private Button resetButton;

        [SceneObject("./CancelButton")]
        private Button cancelButton;

        /// <summary>
        /// Last filter given to SetData. It is passed to the filter popup so that popup opens on
        /// the current state.
        /// </summary>
        private FilterData filterData;

        /// <summary>
        /// Rarity until the first SetData. It is sent as Current to the sort popup.
        /// </summary>
        private SortType sortType = SortType.Rarity;

        /// <summary>
        /// Listeners are wired once here. The object is then deactivated, so the popup stays hidden
        /// until a Show message arrives.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(delegate
            {
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
                Close();
            });
            sortButton.onClick.AddListener(OnSortButtonClick);
            filterButton.onClick.AddListener(OnFilterButtonClick);
            resetButton.onClick.AddListener(OnResetButtonClick);
            cancelButton.onClick.AddListener(delegate
            {
                SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);
                Close();
            });
            scrollRect.Init();
            gameObject.SetActive(value: false);
        }

        [Handler]
        private IEnumerator Handler(Show msg)
        {
            // Activates at alpha 0 and waits one frame before filling content. Alpha returns to 1
            // only after the data is set.
            canvasGroup.alpha = 0f;
            gameObject.SetActive(value: true);
            yield return null;
            Initialize(msg.GuildLevel);
            SetData(msg.SortType, msg.FilterData, msg.DataList);
            canvasGroup.alpha = 1f;
            Open();
        }

        [Handler]
        private void Handler(Update msg)
        {
            SetData(msg.SortType, msg.FilterData, msg.DataList);
        }

        [Handler]
        private void Handler(Hide msg)
        {
            Close();
        }

        private void Initialize(int level)
        {
            // Falls back to the first enumerated dictionary entry when the level has no entry. An
            // empty dictionary makes First throw.
            GuildLevelData guildLevelData = GuildDataRepository.GuildLevelDataDic.First().Value;
            if (GuildDataRepository.GuildLevelDataDic.ContainsKey(level))
            {
                guildLevelData = GuildDataRepository.GuildLevelDataDic[level];
            }
            // Removes slots from an earlier Show so repeated Shows do not stack items.
            requestCardGroup.ClearChildren();
            for (int i = 0; i < guildLevelData.CardRequestList.Count; i++)
            {
                CardRequestData cardRequestData = guildLevelData.CardRequestList[i];
                // A slot is built only for rarities whose CardRequestable query returns true.
                if (new GuildMessage.CardRequestable
                {
                    CardRarity = cardRequestData.CardRarity
                }.Query())
                {
                    // Only the final list entry uses cardItemLast. If that entry fails the query,
                    // every built slot uses cardItem; for example, three entries with the last one
                    // rejected give two cardItem slots.
                    if (i == guildLevelData.CardRequestList.Count - 1)
                    {
                        GameObject gameObject = Instantiate(cardItemLast, requestCardGroup);
                        gameObject.SetActive(value: true);
                        // The slot state is chosen by the rarity's string name, and the slot text
                        // shows the requested count.
                        gameObject.GetComponent<StateSelector.StateSelector_V3>().Set(cardRequestData.CardRarity.ToString());
                        gameObject.FindChildByName<Text>("Text").text = cardRequestData.Count.ToString();
                    }
                    else
                    {
                        GameObject gameObject2 = Instantiate(cardItem, requestCardGroup);
                        gameObject2.SetActive(value: true);
                        gameObject2.GetComponent<StateSelector.StateSelector_V3>().Set(cardRequestData.CardRarity.ToString());
                        gameObject2.FindChildByName<Text>("Text").text = cardRequestData.Count.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Stores sort and filter for later button presses, updates both labels and pushes the
        /// list. noResult is shown only for an empty list, and a null list would throw on Count.
        /// </summary>
        private void SetData(SortType sortType, FilterData filterData, List<RequestCardScrollData> DataList)
        {
            this.sortType = sortType;
            this.filterData = filterData;
            sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(sortType);
            UpdateFilterButton(filterData.UseFilter);
            scrollRect.SetData(DataList);
            noResult.SetActive(DataList.Count == 0);
        }

        private void UpdateFilterButton(bool useFilter)
        {
            if (useFilter)
            {
                filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/Use");
            }
            else
            {
                filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/NotUse");
            }
        }

        private void OnSortButtonClick()
        {
            SoundModule.PlayUISound(UISound.Click, sortButton.gameObject);
            SoundModule.PlayUISound(UISound.Click, sortButton.gameObject);
            // Offers every SortType value except None, Level, Star and Upradeable. Remove on a
            // value that is absent does nothing.
            List<SortType> list = Enum.GetValues(typeof(SortType)).Cast<SortType>().ToList();
            list.Remove(SortType.None);
            list.Remove(SortType.Level);
            list.Remove(SortType.Star);
            list.Remove(SortType.Upradeable);
            new ModalModule.OpenCardSortPopup
            {
                Current = sortType,
                List = list,
                Position = sortButton.transform.position
            }.Dispatch();
        }

        private void OnFilterButtonClick()
        {
            SoundModule.PlayUISound(UISound.Click, filterButton.gameObject);
            new ModalModule.OpenCardFilterPopup
            {
                FilterData = filterData
            }.Dispatch();
        }

        /// <summary>
        /// Sends FilterData.None through the same ApplyFilter message the card filter popup uses.
        /// Local sort and filter state and labels change only when a later Show or Update reaches
        /// SetData.
        /// </summary>
        private void OnResetButtonClick()
        {
            SoundModule.PlayUISound(UISound.Click, filterButton.gameObject);
            new DeckEditor.CardFilterPopup.ApplyFilter
            {
                FilterData = FilterData.None
            }.Dispatch();
        }
    }
}
