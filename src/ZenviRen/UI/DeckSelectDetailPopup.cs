/*
 * Lists the player's decks in a scroll view, one DeckSelectDetailItem per deck. Initialize, or an
 * UpdateData message, rebuilds the whole list from a DeckInfo list and the current deck index.
 * Each row gets the popup's Close as its OnClose, so rows can shut the popup. A ChangeDeckName
 * message updates only the renamed row, in place.
 */
namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using ZenviRen.Sound;
    using ZenviRen.UI.Modal;
    using EvtaRel;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    public class DeckSelectDetailPopup : BasePopup
    {
        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Text_Quantity")]
        private Text deckCountText;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./Button_Close")]
        private Button closeButton;

        public class UpdateData : MessageBase
        {
            public List<DeckInfo> DeckInfoList;
            public int CurrentDeckIndex;
        }

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(OnClosePopup);
            closeButton.onClick.AddListener(OnCloseButton);

            scrollRect.Init();
        }

        public void Initialize(List<DeckInfo> deckInfoList, int currentDeckIndex)
        {
            // Alpha stays 0 while the list is filled and is set to 1 just before Open.
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);
            // The deck count is shown over a fixed 10.
            deckCountText.text = $"{deckInfoList.Count}/{10}";

            SetData(deckInfoList, currentDeckIndex);

            canvasGroup.alpha = 1;
            Open();
        }

        [Handler]
        private void Handler(UpdateData msg)
        {
            SetData(msg.DeckInfoList, msg.CurrentDeckIndex);
        }

        // 덱이 이름을 변경 했을 때 갱신
        [Handler]
        private void Handler(ZenviRen.DeckEditor.DeckEditorSceneModule.ChangeDeckName msg)
        {
            // Rows are matched by Index, which is the deck's position in the list given to
            // SetData; if no row matches, the message is ignored.
            var deckData = scrollRect.GetData().Find(scrollData => (scrollData as DeckSelectDetailData).Index == msg.Index) as DeckSelectDetailData;

            if (deckData == null)
                return;

            // A new DeckInfo with the new name, the same leader and the same card list replaces
            // the old one, and UpdateItemList redraws the rows so the new name shows.
            deckData.DeckInfo = new DeckInfo(msg.DeckName, deckData.DeckInfo.LeaderCard, deckData.DeckInfo.Cards);
            scrollRect.UpdateItemList();
        }

        private void SetData(List<DeckInfo> deckInfoList, int currentDeckIndex)
        {
            var scrollData = new List<IScrollItemData>();
            // Index is the position in deckInfoList, and only the row whose position equals
            // currentDeckIndex is marked current.
            for (int i = 0, max = deckInfoList.Count; i < max; ++i)
            {
                scrollData.Add(new DeckSelectDetailData
                {
                    Index = i,
                    DeckInfo = deckInfoList[i],
                    IsCurrent = currentDeckIndex == i,
                    OnClose = Close,
                });
            }

            deckCountText.text = $"{deckInfoList.Count}/{10}";
            scrollRect.SetData(scrollData, 0f, currentDeckIndex);
        }

        private void OnClosePopup()
        {
            Close();
            SoundModule.PlayUISound(UISound.Click, bgTrigger.gameObject);
        }

        private void OnCloseButton()
        {
            Close();
            SoundModule.PlayUISound(UISound.Click, bgTrigger.gameObject);
        }
    }
}
