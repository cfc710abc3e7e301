/*
 * Popup listing the rewards granted for one attendance day. Initialize creates a RewardSlot_V2 for
 * each MailRewardData and sizes the frame by the reward count. It then arranges the slots into
 * rows of three under copies of slotSample in the scroll content, and opens the popup. OnClose
 * empties the rewards list and the scroll content so that the next Initialize starts from nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;
using EvtaRel;
using Sirenix.OdinInspector;
using IxmeZa;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
    public partial class AttendanceRewardPopup : BasePopup
    {
        #region widget

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Frame")]
        private RectTransform frame;

        [SceneObject("./Text_TitleText")]
        private Text titleText;

        [SceneObject("./ScrollRect")]
        private ScrollRect scrollRect;

        [SceneObject("./Viewport")]
        private Image viewport;

        [SceneObject("./Button_Ok")]
        private Button confirmButton;

        #endregion

        /// <summary>
        /// Frame sizes chosen by reward count in InitScrollRectSize.
        /// </summary>
        [SerializeField, TitleGroup("Frame Size")]
        Vector2 small;
        [SerializeField, TitleGroup("Frame Size")]
        Vector2 medium;
        [SerializeField, TitleGroup("Frame Size")]
        Vector2 large;

        /// <summary>
        /// Creates the rewards list that Initialize, SetScrollItem and the OnClose reset share.
        /// </summary>
        public AttendanceRewardPopup()
        {
            rewards = new List<GameObject>();
        }

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(global::ZenviRen.Sound.UISound.Cancel, bgTrigger.gameObject);
            });

            confirmButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(global::ZenviRen.Sound.UISound.Click, confirmButton.gameObject);
            });

            // The popup starts inactive.
            gameObject.SetActive(false);
            // Without this reset, slots from earlier openings would stay in the list and the
            // content.
            OnClose += () =>
            {
                rewards.Clear();
                scrollRect.content.ClearChildren();
            };
        }

        public void Initialize(int attendanceIndex, List<MailRewardData> rewardDatas)
        {
            // The localized day-reward title is formatted with attendanceIndex.
            titleText.CheckDefaultFont().text = string.Format(LocalizationDataRepository.TranslateText("Text/AttendanceReward/DayReward"), attendanceIndex);
            foreach (var data in rewardDatas)
            {   
                ProductType rewardType;
                // A product name that is a MoneyType value is always treated as Money, whatever
                // its ProductType string says. Otherwise that string is parsed as a ProductType.
                if (EnumImpl<MoneyType>.HasValue(data.ProductName))
                    rewardType = ProductType.Money;
                else
                    rewardType = data.ProductType.Parse<ProductType>();


                var rewardSlot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewardSlot.SetData(new ProductData(rewardType, data.ProductName, data.Count));
                rewards.Add(rewardSlot.gameObject);
            }
            InitScrollRectSize();
            SetScrollItem();

            Open();
        }

        /// <summary>
        /// Over 6 rewards gives large with the viewport receiving raycasts, 4 to 6 gives medium,
        /// and 0 to 3 gives small. Example: 7 gives large, 6 gives medium.
        /// </summary>
        void InitScrollRectSize()
        {
            if (rewards.Count > 6)
            {
                this.frame.sizeDelta = large;
                this.viewport.raycastTarget = true;
            }
            else if (rewards.Count > 3)
            {
                this.frame.sizeDelta = medium;
                this.viewport.raycastTarget = false;
            }
            else
            {
                this.frame.sizeDelta = small;
                this.viewport.raycastTarget = false;
            }
        }

        /// <summary>
        /// Fills a group up to three children, then attaches it to the content and starts a new
        /// one; a full-group pass dequeues nothing. Example: 7 rewards give rows of 3, 3 and 1.
        /// </summary>
        void SetScrollItem()
        {
            Queue<GameObject> rewardQueue = new Queue<GameObject>(rewards);
            var group = Instantiate(slotSample).transform;

            while (rewardQueue.Count > 0)
            {
                if (group.childCount < 3)
                {
                    var r = rewardQueue.Dequeue().transform;
                    r.SetParent(group);
                    r.localPosition = Vector3.zero;
                    r.localScale = Vector3.one;
                }
                else
                {
                    group.SetParent(scrollRect.content);
                    group.localPosition = Vector3.zero;
                    group.localScale = Vector3.one;
                    group = Instantiate(slotSample).transform;
                }
            }
            // The last group is attached only if it holds slots; 6 rewards end with a full second
            // group attached here, and no third group is created.
            if (group.transform.childCount > 0)
            {
                group.SetParent(scrollRect.content);
                group.localPosition = Vector3.zero;
                group.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Editor test buttons add 3, 6 or 9 slots without data to preview the small, medium and
        /// large frames.
        /// </summary>
        [Button]
        void TestShow_Minimum()
        {
            Open();

            for (int i = 0; i < 3; i++)
            {
                var rewardItem = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewards.Add(rewardItem.gameObject);
            }
            InitScrollRectSize();
            SetScrollItem();
        }

        [Button]
        void TestShow_Medium()
        {
            Open();

            for (int i = 0; i < 6; i++)
            {
                var rewardItem = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewards.Add(rewardItem.gameObject);
            }
            InitScrollRectSize();
            SetScrollItem();
        }

        [Button]
        void TestShow_Large()
        {
            Open();

            for (int i = 0; i < 9; i++)
            {
                var rewardItem = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewards.Add(rewardItem.gameObject);
            }
            InitScrollRectSize();
            SetScrollItem();
        }
    }
}
