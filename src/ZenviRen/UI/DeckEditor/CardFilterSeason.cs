/*
 * Season filter for the deck editor, with one toggle per season plus a select-all toggle. The
 * selection is stored as a bitmask in which bit i is the i-th toggle in toggleList. Season toggles
 * and the select-all toggle update each other, and isStopOnValueChanged stops those programmatic
 * changes from bouncing back through the change handlers.
 */
using DG.Tweening;
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using ZenviRen.Sound;
using ZenviRen.Localization;
using IxmeZa;
using ZenviRen.Presentation;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.DeckEditor;


namespace ZenviRen.UI.DeckEditor
{
    public class CardFilterSeason : CardFilterGroup
    {
        public override FilterType FilterType => FilterType.Season;

        /// <summary>
        /// True when no toggle is off, which includes an empty list.
        /// </summary>
        public override bool IsAllOn => toggleList.FindAll(x => x.isOn == false).Count == 0;

        [SceneObject("./ToggleItem_Sample")]
        private Toggle toggleItemSample;

        [SceneObject("./ToggleGroup")]
        private ToggleGroup toggleGroup;

        [SceneObject("./ToggleSelectType")]
        private Toggle toggleSelectType;

        private const string devKey = "Text/_workbench_user01_3/Canvas/Text/50FF8071";




        /// <summary>
        /// Set around every programmatic isOn change; while it is true, both change handlers return
        /// at once.
        /// </summary>
        private bool isStopOnValueChanged;

        protected override void Awake()
        {
            base.Awake();

            // The select-all toggle and the hidden sample are taken out so that only season
            // toggles count towards IsAllOn and the bitmask.
            toggleList.Remove(toggleSelectType);
            toggleList.Remove(toggleItemSample);
            toggleItemSample.SetActive(false);

            toggleSelectType.onValueChanged.RemoveAllListeners();
            toggleSelectType.onValueChanged.AddListener(OnValueChangedSelectType);
        }

        protected override void CreateToggles()
        {
            List<string> seasonNameList = new List<string>();
            // Only collection entries of type SeasonCard supply season labels.
            List<CollectionData> seasonCollection = CollectionDataRepository.CollectionDictionary.Values.Where(x => x.Type == CollectionType.SeasonCard).ToList();

            var request = new DeckEditorSceneModule.GetSeasonList();
            bool succeeded = request.Query(null);
            if (succeeded)
            {
                // Seasons with a matching collection entry are listed in server order, and the
                // rest are added afterwards as devKey entries. Example: a server list of A, B and
                // C with only A and C known gives A, C, then one devKey label.
                foreach (var seasonName in request.SeasonList)
                {
                    CollectionData collectionData = seasonCollection.Find(data => data.Name == seasonName);
                    if (collectionData != null)
                    {
                        seasonNameList.Add(collectionData.DisplayNameKey);
                    }
                }

                int unreleasedCount = request.SeasonList.Count - seasonNameList.Count;
                for (int i = 0; i < unreleasedCount; i++)
                {
                    seasonNameList.Add(devKey);
                }
            }
            else
            {
                // Without the server list, every SeasonCard collection entry is shown in the
                // dictionary's order.
                seasonNameList.AddRange(seasonCollection.Select(x => x.DisplayNameKey));
            }

            foreach (var displayNameKey in seasonNameList)
            {
                Toggle toggle = GameObject.Instantiate(toggleItemSample, toggleGroup.transform);
                toggle.SetActive(true);
                toggle.onValueChanged.AddListener(OnValueChangedAbility);

                // A key without a translation is shown as the raw key.
                if (LocalizationDataRepository.Contains(displayNameKey))
                {
                    var translatedText = LocalizationDataRepository.TranslateText(displayNameKey);
                    toggle.transform.FindChildByName<Text>("Text_Type").text = translatedText;
                }
                else
                {
                    toggle.transform.FindChildByName<Text>("Text_Type").text = displayNameKey;
                }
            }
        }

        public override void Initialize()
        {
            // The guard keeps the handlers from reacting, so select-all is not recomputed partway
            // through the loop.
            isStopOnValueChanged = true;
            toggleList.ForEach(x =>
            {
                x.isOn = true;
            });
            toggleSelectType.isOn = true;
            isStopOnValueChanged = false;
        }

        public override int GetFilter()
        {
            int filter = 0;
            for (int i = 0; i < toggleList.Count; ++i)
            {
                // Example: toggles 0 and 2 on give 1 + 4 = 5. C# masks the shift count to five
                // bits, so the mask can hold at most 32 toggles.
                if (toggleList[i].isOn)
                    filter |= 1 << i;
            }

            return filter;
        }

        public override void SetFilter(int filter)
        {
            // Toggle OnValuechanged를 통해 GetFilter()에서 0으로 초기화 되는 현상으로 리턴 처리
            if (filter == 0 ) return;

            isStopOnValueChanged = true;
            for (int i = 0; i < toggleList.Count; ++i)
            {
                toggleList[i].isOn = (filter & (1 << i)) > 0;
            }
            // After the seasons are restored, select-all is turned on only when every season is
            // on.
            toggleSelectType.isOn = IsAllOn;
            isStopOnValueChanged = false;
        }

        private void OnValueChangedSelectType(bool value)
        {
            if (isStopOnValueChanged) return;

            SoundModule.PlayUISound(UISound.Click);

            MuteSound = true;
            isStopOnValueChanged = true;

            // Turning select-all off still leaves the first season on, so this path never leaves
            // every season off.
            if (value == true)
            {
                toggleList.ForEach(x => { x.isOn = true; });
            }
            else
            {
                toggleList.ForEach(x => { x.isOn = false; });
                toggleList[0].isOn = true;
            }

            isStopOnValueChanged = false;
            MuteSound = false;
        }

        private void OnValueChangedAbility(bool value)
        {
            if (isStopOnValueChanged) return;

            // Keeps select-all in step with the seasons; the guard stops that change from running
            // OnValueChangedSelectType.
            isStopOnValueChanged = true;
            toggleSelectType.isOn = IsAllOn;
            isStopOnValueChanged = false;
        }
    }
}
