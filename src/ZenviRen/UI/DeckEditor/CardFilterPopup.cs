/*
 * Modal popup that edits a FilterData. It loads a FilterData into its child filter groups, lets
 * the user adjust them along with a card-name search, and on Apply packs each group's bitmask into
 * a new FilterData that it sends as an ApplyFilter message. Initialize starts two coroutines. One
 * fills the groups a frame later, hides unused groups and then shows the popup, and the other
 * recomputes the reset button's interactable state every frame. That interactable flag is also
 * used as the UseFilter value on Apply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.DeckEditor;
using ZenviRen.Sound;

namespace ZenviRen.UI.DeckEditor
{
    public class CardFilterPopup : BasePopup
    {
        public class ApplyFilter : MessageBase
        {
            public FilterData FilterData;
        }

        [SceneObject("./")]
        CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./CardSearchInputField")]
        InputField inputField;
        [SceneObject("./InitializetButton")]
        Button InitializetButton;
        [SceneObject("./ApplyButton")]
        Button applyButton;
        [SceneObject("./ContentGroup")]
        Transform contentGroup;

        private List<CardFilterGroup> filterGroupList;
        private FilterData filterData;

        protected override void Awake()
        {
            base.Awake();

            // Clicking the background discards edits, because it closes without dispatching
            // ApplyFilter.
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, null);
            });
            InitializetButton.onClick.AddListener(InitializeFilterSetting);
            InitializetButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, InitializetButton.gameObject);
            });
            applyButton.onClick.AddListener(ApplyFilterSetting);

            // Includes inactive groups, so hidden groups are still read on Apply and still checked
            // for the reset button.
            filterGroupList = new List<CardFilterGroup>(contentGroup.GetComponentsInChildren<CardFilterGroup>(true));
        }

        public void Initialize(FilterData filterData)
        {
            // The popup stays invisible until InitializeCoroutine has applied the stored settings
            // and called Open.
            canvasGroup.alpha = 0;
            this.filterData = filterData;
            StartCoroutine(InitializeCoroutine());
            StartCoroutine(InitializeCheck());
        }

        void InitializeFilterSetting()
        {
            filterGroupList.ForEach(filterGroup =>
            {
                // Muted so that resetting the toggles plays no click per toggle. The reset
                // button's own click sound plays instead.
                filterGroup.MuteSound = true;
                filterGroup.Initialize();
                filterGroup.MuteSound = false;
            });
            inputField.text = string.Empty;
        }

        void ApplyFilterSetting()
        {
            // UseFilter is true whenever any group differs from all-on or a search term is set, as
            // kept up to date each frame by InitializeCheck.
            FilterData filterData = new FilterData()
            {
                UseFilter = InitializetButton.interactable,
                CardName = inputField.text
            };

            filterGroupList.ForEach(filterGroup =>
            {
                // Groups whose type has no case here are skipped. If two groups share a type, the
                // later one in the list wins.
                switch (filterGroup.FilterType)
                {
                    case FilterType.Cost:
                        filterData.Cost = filterGroup.GetFilter();
                        break;
                    case FilterType.Rarity:
                        filterData.Rarity = filterGroup.GetFilter();
                        break;
                    case FilterType.Level:
                        filterData.Level = filterGroup.GetFilter();
                        break;
                    case FilterType.CardType:
                        filterData.CardType = filterGroup.GetFilter();
                        break;
                    case FilterType.Ability:
                        filterData.Ability = filterGroup.GetFilter();
                        break;
                    case FilterType.Season:
                        filterData.Season = filterGroup.GetFilter();
                        break;
                }
            });

            new ApplyFilter { FilterData = filterData }.Dispatch(null);
            Close();
            SoundModule.PlayUISound(UISound.Confirm, null);
        }

        IEnumerator InitializeCoroutine()
        {
            yield return null;

            // A null filterData resets everything to defaults. Otherwise a field of 0 is ignored
            // by SetFilter, so that group keeps its current state.
            if (filterData != null)
            {
                filterGroupList.ForEach(filterGroup =>
                {
                    filterGroup.MuteSound = true;
                    switch (filterGroup.FilterType)
                    {
                        case FilterType.Cost:
                            filterGroup.SetFilter(filterData.Cost);
                            break;
                        case FilterType.Rarity:
                            filterGroup.SetFilter(filterData.Rarity);
                            break;
                        case FilterType.Level:
                            filterGroup.SetFilter(filterData.Level);
                            break;
                        case FilterType.CardType:
                            filterGroup.SetFilter(filterData.CardType);
                            break;
                        case FilterType.Ability:
                            filterGroup.SetFilter(filterData.Ability);
                            break;
                        case FilterType.Season:
                            filterGroup.SetFilter(filterData.Season);
                            break;
                    }
                    filterGroup.MuteSound = false;
                });
                inputField.text = filterData.CardName;
            }
            else
            {
                InitializeFilterSetting();
            }

            yield return null;

            var usedFilter = new DeckEditorSceneModule.GetUsedFilterList();
            // If the query fails, every group keeps its current active state.
            if (usedFilter.Query(null))
            {
                for (int i = 0; i < filterGroupList.Count; i++)
                    filterGroupList[i].SetActive(usedFilter.UsedFilterList.Exists(filterType => filterType == filterGroupList[i].FilterType));
            }

            canvasGroup.alpha = 1;
            Open();
        }

        IEnumerator InitializeCheck()
        {
            // Runs every frame while the popup object is active. The coroutine ends when its
            // GameObject is deactivated or destroyed.
            while (true)
            {
                var isAllOn = true;
                foreach (var fillterGroup in filterGroupList)
                {
                    if (fillterGroup.IsAllOn == false)
                    {
                        isAllOn = false;
                        break;
                    }
                }

                if (!inputField.text.IsNullOrEmpty())
                    isAllOn = false;

                // Example: when every group is all-on and the search field is empty, the reset
                // button is disabled; typing one character enables it.
                InitializetButton.interactable = !isAllOn;

                yield return null;
            }
        }
    }
}
