/*
 * Hosts the horizontally scrolling list of event items and its page indicators. An Initialize
 * message sets the header comment key and the list data. MoveToItem and MoveToItemByIndex messages
 * scroll to a slot, found either by stage group Id or by index. Each index change updates the page
 * dots and, after initialization, records a "Scroll" history entry that later re-dispatches
 * MoveToItemByIndex for that index.
 */
namespace ZenviRen.UI
{
    using Melvezo;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class EventModeUI : MVUIPartBehaviour
    {
        [SceneObject("./ChapterCommentText")]
        private Text commentText;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./ScrollRect/Content")]
        private HorizontalLayoutGroup layoutGroup;

        [SceneObject("./ScrollRect/SlotSample")]
        private RectTransform slotSample;

        [SceneObject("./PagenationGroup")]
        private Transform pagenation;

        /// <summary>
        /// Collected once in Awake from the pagination children, so the number of dots is fixed by
        /// the scene.
        /// </summary>
        private List<StateSelector.StateSelector_V3> pagenationList;

        /// <summary>
        /// Set only after the first list data is assigned, so index changes before that are not
        /// recorded in history.
        /// </summary>
        private bool isInitedScrollRect;

        protected override void Awake()
        {
            base.Awake();
            pagenationList = new List<StateSelector.StateSelector_V3>(pagenation.GetComponentsInChildren<StateSelector.StateSelector_V3>());
            scrollRect.onIndexChanged.AddListener(OnChangeIndex);
        }

        protected override void Start()
        {
            base.Start();
            // Side padding equal to half the free viewport width keeps the first and last slots
            // centred. For example, a 1000-wide viewport and a 600-wide slot give a blank of 400
            // and padding of 200 on each side; for odd blanks, integer division drops one pixel.
            int sideblank = (int)scrollRect.viewport.rect.width - (int)slotSample.rect.width;
            layoutGroup.padding.left = sideblank / 2;
            layoutGroup.padding.right = sideblank / 2;
            scrollRect.Init();
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            // The daily flag selects which translation key the header comment uses.
            if (msg.IsDailyEvent)
                commentText.SetTextTranslator("Text/EventModeScene/DailyStageinfo");
            else
                commentText.SetTextTranslator("Text/EventModeScene/Root/EventModeCanvas/NotchSupport/EventModeUI/ModeTitleGroup/ChapterCommentText/0106B7D7");

            scrollRect.SetData(msg.EventModeScrollDataList);
            isInitedScrollRect = true;
        }

        [Handler]
        private void Handler(MoveToItem msg)
        {
            var items = scrollRect.GetData();
            // Only event-mode entries can match. FindIndex gives -1 when no entry has the
            // requested stage group Id, and that value is passed on as is.
            int itemIndex = items.FindIndex(item =>
            {
                EventModeScrollData data = item as EventModeScrollData;
                return data != null && data.StageGroupData.Id == msg.StageGroupId;
            });

            scrollRect.MoveToItem(itemIndex, 0.5f);
        }

        [Handler]
        private void Handler(MoveToItemByIndex msg)
        {
            scrollRect.MoveToItem(msg.Index, 0.5f);
        }

        /// <summary>
        /// Dots past the item count are hidden. With 5 dots, 3 items and index 1, dots 0–2 are
        /// shown, dot 1 is "On", and dots 3–4 are hidden.
        /// </summary>
        private void OnChangeIndex(int index)
        {
            var count = scrollRect.GetData().Count;

            for (int i = 0; i < pagenationList.Count; i++)
            {
                if (i < count)
                {
                    pagenationList[i].SetActive(true);
                    pagenationList[i].Set(i == index ? "On" : "Off");
                }
                else
                {
                    pagenationList[i].SetActive(false);
                }
            }

            if (isInitedScrollRect)
            {
                MVStateModule.AddHistory addHistory = new MVStateModule.AddHistory();
                addHistory.Name = "Scroll";
                // The lambda captures this call's index, so replaying the entry scrolls back to
                // that same slot.
                addHistory.Action = () =>
                {
                    MoveToItemByIndex message = new MoveToItemByIndex();
                    message.Index = index;
                    message.Dispatch();
                };
                addHistory.Dispatch();
            }
        }

        /// <summary>
        /// 초기화 메시지
        /// </summary>
        public class Initialize : MessageBase
        {
            /// <summary>
            /// When true, Handler uses the daily-stage info key for the header comment.
            /// </summary>
            public bool IsDailyEvent;
            public List<IScrollItemData> EventModeScrollDataList;
        }

        /// <summary>
        /// 특정 이벤트모드 데이터로 스크롤을 옮기는 메시지<br />
        /// StateHistory 명령어에 의한 이동
        /// </summary>
        public class MoveToItem : MessageBase
        {
            /// <summary>
            /// 이동할 이벤트모드 데이터의 스테이지 그룹 ID
            /// </summary>
            public string StageGroupId;
        }

        /// <summary>
        /// 특정 인덱스로 스크롤을 옮기는 메시지<br />
        /// StateHistory 명령어에 의한 이동
        /// </summary>
        public class MoveToItemByIndex : MessageBase
        {
            /// <summary>
            /// 스크롤할 인덱스
            /// </summary>
            public int Index;
        }
    }
}
