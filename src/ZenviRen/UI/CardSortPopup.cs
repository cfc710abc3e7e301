/*
 * Builds a dropdown of sort options next to a given screen position and broadcasts the chosen
 * option as a Sort message. Initialize clones one button per option from a sample button and marks
 * the current option as "Selected". Picking an option, or tapping the background, closes the
 * popup. A message is sent only when the pick differs from the current option.
 */
namespace ZenviRen.UI
{
    using System;
    using System.Collections.Generic;

    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    using ZenviRen.Sound;

    using Object = UnityEngine.Object;
    using ZenviRen.UI.StateSelector;

    public class CardSortPopup : BasePopup
    {
        [SceneObject("./")]
        CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./SortMenu")]
        Transform sortMenu;
        [SceneObject("./Content")]
        Transform content;
        [SceneObject("./SampleButton")]
        Button sampleButton;

        /// <summary>
        /// The sort in effect when the popup opened, used to skip dispatching when the same option
        /// is chosen again.
        /// </summary>
        SortType sortType;

        public class Sort : MessageBase
        {
            public SortType SortType;
        }

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(Close);
        }

        public void Initialize(SortType current, List<SortType> list, Vector3 position)
        {
            sortType = current;
            sortMenu.position = position;

            canvasGroup.alpha = 0.0f; // 남아있는 프레임 동안 잠깐 보이는 걸 방지하기 위해 알파값 강제로 0 초기화

            // The loop variable hides the field of the same name, so inside this loop sortType is
            // the list entry, and each button's closure captures its own entry.
            foreach (var sortType in list)
            {
                var button = Object.Instantiate<Button>(sampleButton, content);
                button.SetActive(true);
                button.GetComponentInChildren<Text>().text = CardListHelper.GetSortText(sortType);
                button.GetComponent<Button>().onClick.AddListener(() => OnSelect(sortType));

                if (sortType == current)
                    button.GetComponent<StateSelector_V3>().Set("Selected");
            }

            canvasGroup.alpha = 1.0f;

            Open();
        }

        void OnSelect(SortType type)
        {
            Close();

            // Choosing the option that is already active only closes the popup, with no sound and
            // no Sort message.
            if (sortType == type)
                return;

            SoundModule.PlayUISound(UISound.Click, gameObject);
            new Sort { SortType = type }.Dispatch();
        }
    }
}
