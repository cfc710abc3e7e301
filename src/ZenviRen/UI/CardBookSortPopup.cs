/*
 * Shows a small popup with one button per SortType value, built in Awake by cloning the hidden
 * sample button into the content area. Three of those buttons are hidden, and the popup starts
 * inactive. A Show message opens it at the caller's button position, stores the current sort and
 * marks only that sort's button "Selected". Clicking a button closes the popup and plays a click
 * sound. It dispatches SortCardBook only when the chosen sort differs from the one the popup
 * opened with. Tapping the background also closes it.
 */
namespace ZenviRen.UI
{
    using Melvezo;
    using UnityEngine;
    using Sound;
    using UnityEngine.UI;
    using System;
    using Object = UnityEngine.Object;
    using System.Collections.Generic;

    public class CardBookSortPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./SortMenu")]
        private Transform sortMenu;
        [SceneObject("./SortMenu")]
        private StatusSelector sortMenuStatusSelector;
        [SceneObject("./Content")]
        private Transform content;
        [SceneObject("./SampleButton")]
        private Button sampleButton;

        /// <summary>
        /// Filled in Awake in Enum.GetValues order, so a button's list index equals its SortType
        /// value only while the enum values run 0, 1, 2… without gaps; the hiding in Awake and the
        /// marking in OnShowPopup both index it that way.
        /// </summary>
        private List<StatusSelector> buttonSelectors = new List<StatusSelector>();

        private SortType sortType = SortType.Rarity;

        public class Show : MessageBase
        {
            public SortType SortType;
            public Transform Button;
        }

        protected override void Awake()
        {
            base.Awake();

            this.bgTrigger.AddListener(this.Close);
            foreach (SortType sortType in Enum.GetValues(typeof(SortType)))
            {
                var button = Object.Instantiate(this.sampleButton, this.content);
                button.SetActive(true);
                button.GetComponentInChildren<Text>().text = CardListHelper.GetSortText(sortType);
                // The foreach variable is scoped to each iteration, so each lambda keeps its own
                // button's sort type.
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    this.OnClickButton(sortType);
                });
                this.buttonSelectors.Add(button.GetComponent<StatusSelector>());
            }

            this.buttonSelectors[(int)SortType.Level].SetActive(false);
            this.buttonSelectors[(int)SortType.Star].SetActive(false);
            this.buttonSelectors[(int)SortType.Upradeable].SetActive(false);

            this.gameObject.SetActive(false);
        }

        [Handler]
        private void OnShowPopup(Show msg)
        {
            this.Open();
            this.sortMenuStatusSelector.Set("Show");
            this.sortType = msg.SortType;

            this.sortMenu.position = msg.Button.position;

            for (int i = 0; i < this.buttonSelectors.Count; i++)
            {
                this.buttonSelectors[i].Set(i == (int)this.sortType ? "Selected" : "UnSelected");
            }
        }

        private void OnClickButton(SortType type)
        {
            this.Close();
            SoundModule.PlayUISound(UISound.Click, this.gameObject);

            // Picking the sort that is already current still closes the popup but sends no event.
            if (this.sortType == type) return;

            var evt = new SortCardBook();

            evt.SortType = type;

            evt.Dispatch();
        }

        public class SortCardBook : MessageBase
        {
            public SortType SortType;
        }
    }
}
