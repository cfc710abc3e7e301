/*
 * Opens a dropdown of decks beside a screen position and reports which deck was chosen. Initialize
 * creates one DeckSelectItem per deck, places the frame above or below the given rect depending on
 * which half of the screen the start point is in, and then opens. A pick either sends SelectDeck
 * or changes the current deck directly, depending on useButton, and closes the popup. The create
 * and config buttons send their own messages instead.
 */
namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using ZenviRen.DeckEditor;
    using static ZenviRen.DeckModule;
    using ZenviRen.Sound;
    using ZenviRen.UI.Modal;
    using EvtaRel;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    public class DeckSelectDropdownPopup : BasePopup
    {
        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Frame")]
        private RectTransform frame;

        [SceneObject("./Contents")]
        private Transform contents;

        [SceneObject("./Button_CreateNewDeck")]
        private Button createNewDeckButton;

        [SceneObject("./Button_Config")]
        private Button configButton;

        [SceneObject("./Contents/ButtonGroup")]
        private GameObject buttonGruop;

        /// <summary>
        /// Smallest horizontal gap, in canvas units, kept between the frame and the canvas's left
        /// and right edges.
        /// </summary>
        [SerializeField]
        private int margin = 30;

        /// <summary>
        /// Vertical gap between the frame and the given rect, applied by OffsetY.
        /// </summary>
        [SerializeField]
        private int offsetY = 100;

        public class CreateNewDeck : MessageBase
        {
        }

        public class SelectDeck : MessageBase
        {
            public int Index;
        }


        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(OnClosePopup);
            createNewDeckButton.onClick.AddListener(OnClickCreateNewDeck);
            configButton.onClick.AddListener(OnClickConfigButton);
        }

        public void Initialize(List<DeckInfo> deckInfoList, int currentDeckIndex, bool isDeckEiditor , bool useButton, Vector3 startPosition, Rect rect)
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);

            var deckSelectPrefab = IxmeZa.BundleResources.Load<DeckSelectItem>(UIPrefabPath.DeckSelectItem);
            for (var i = 0; i < deckInfoList.Count; i++)
            {
                var deckInfo = deckInfoList[i];

                // Outside the deck editor, decks that fail validation are left out; i keeps
                // counting, so each item's index still matches its position in deckInfoList.
                if(!DeckValidHelper.IsValid(deckInfo.Cards, DeckType.Default) && !isDeckEiditor)
                {
                    continue;
                }

                var index = i;
                var item = Instantiate(deckSelectPrefab, contents);
                item.SetData(deckInfo, index, i == currentDeckIndex, selectIndex =>
                {
                    // With useButton the choice goes out as SelectDeck for a listener to act on;
                    // otherwise the current deck is changed at once through ChangeCurrentDeck. The
                    // popup closes either way.
                    if (useButton)
                    {
                        new SelectDeck { Index = selectIndex }.Dispatch();
                    }
                    else
                    {
                        new DeckModule.ChangeCurrentDeck { Index = selectIndex }.Dispatch();
                    }

                    Close();
                });
            }

            buttonGruop.SetActive(useButton);
            // Moving the button group to the last sibling keeps it after every deck item just
            // added to contents.
            buttonGruop.transform.SetAsLastSibling();

            // Screen y grows upward, so a start point in the lower half gets pivot y 0 and the
            // frame extends upward; in the upper half, pivot y 1 makes it extend downward.
            frame.pivot = new Vector2(0.5f, startPosition.y <= Screen.height * 0.5f ? 0 : 1);
            frame.localPosition = GetAdjustedScreenPosition(startPosition, rect);

            canvasGroup.alpha = 1;
            Open();
        }

        private Vector3 GetAdjustedScreenPosition(Vector3 position, Rect rect)
        {
            // Frame size times its pivot, which is the part of the frame between its pivot and its
            // left and bottom edges; with pivot x 0.5 it is half the width.
            var halfScreenSize = Vector3.Scale(frame.rect.size, frame.pivot);

            var canvasRect = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;
            var canvasRatio = canvasRect.width / Screen.width;

            // Screen pixels are scaled into canvas units and then shifted to an origin at the
            // canvas centre. For example, a canvas 1080 wide on a 1440-pixel screen gives a ratio
            // of 0.75, so x 1400 becomes 1050; with a 400-wide frame (half 200) and margin 30 this
            // clamps to 850, and 850 - 540 = 310.
            var adjustedScreenPosition = position * canvasRatio;
            var adjustedXPosition =
                Mathf.Clamp(adjustedScreenPosition.x, margin + halfScreenSize.x, canvasRect.width - margin - halfScreenSize.x) -
                canvasRect.width * 0.5f;

            var adjustedYPosition = adjustedScreenPosition.y - canvasRect.height * 0.5f + OffsetY(frame.pivot.y, rect);

            return new Vector3(adjustedXPosition, adjustedYPosition);
        }

        private float OffsetY(float pivot, Rect rect)
        {
            // Initialize sets the pivot only to 0 or 1, so the exact comparison holds. rect.y is
            // the rect's bottom: pivot 1 puts the frame's top offsetY below that bottom, and pivot
            // 0 puts the frame's bottom offsetY above the rect's top (y + height).
            if (pivot == 1)
            {
                return rect.y - offsetY;
            }
            else
            {
                return rect.y + offsetY + rect.height;
            }
        }

        private void OnClosePopup()
        {
            SoundModule.PlayUISound(UISound.Click, bgTrigger.gameObject);
            Close();
        }

        private void OnClickCreateNewDeck()
        {
            new CreateNewDeck().Dispatch();
            SoundModule.PlayUISound(UISound.Click, createNewDeckButton.gameObject);
            Close();
        }

        private void OnClickConfigButton()
        {
            // This dropdown is shut with QuickClose before the detail popup is requested.
            QuickClose();
            new ModalModule.OpenDeckSelectDetailPopup().Dispatch();
            SoundModule.PlayUISound(UISound.Click, configButton.gameObject);
        }
    }
}
