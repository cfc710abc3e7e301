/*
 * Fills one quest row of an event quest list. Awake collects the row's objective slots and reward
 * slots and wires the receive button. SetData then shows the title and comment, fills those slots,
 * totals objective progress into a percentage, and enables the button once every objective is full
 * and the reward is not yet taken. Pressing the button dispatches a ReceiveReward message with the
 * event and quest name read from the stored data, so SetData must run before any click. The row's
 * look depends on whether its reward was received and on its position among its siblings.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class EventQuestScrollItem : ScrollItem
    {
        /// <summary>
        /// Handles for one reward slot; there is one slot per direct child of the reward group.
        /// </summary>
        public class RewardItem
        {
            public GameObject Root;
            public RewardIcon RewardIcon;
            public Text CountText;
        }

        /// <summary>
        /// Dispatched by a row's button; carries which event and which quest the reward belongs to.
        /// </summary>
        public class ReceiveReward : MessageBase
        {
            public EventNewsItem EventNewsItem;
            public string QuestName;
        }

        [SceneObject("./")] StateSelector_V3 selector;
        [SceneObject("./Text_Title")] Text titleText;
        [SceneObject("./Text_Comment")] Text commentText;
        [SceneObject("./Text_Progress")] Text progressText;
        [SceneObject("./CheckBoxContents")] Transform objectiveGroup;
        [SceneObject("./Button_ReceiveItem")] Button receiveButton;
        [SceneObject("./Button_ReceiveItem")] StatusSelector receiveButtonSelector;
        [SceneObject("./RewardList")] Transform rewardGroup;

        EventQuestScrollData data;
        List<EventQuestObjectiveItem> objectiveItemList;
        List<RewardItem> rewardItemList;

        protected override void Awake()
        {
            base.Awake();
            // The button turns Off and non-interactable before dispatching, so pressing again
            // cannot dispatch a second message until the next SetData turns it back on.
            receiveButton.onClick.AddListener(() =>
            {
                if(receiveButtonSelector != null)
                {
                    receiveButtonSelector.Set("Off");
                }
                receiveButton.interactable = false;

                new ReceiveReward()
                {
                    EventNewsItem = data.EventNewsItem,
                    QuestName = data.QuestName
                }.Dispatch();
                SoundModule.PlayUISound(UISound.Confirm, receiveButton.gameObject);
            });

            // Only objective items that are active at Awake are collected, because
            // GetComponentsInChildren skips inactive objects by default; their count caps how many
            // objectives a row can show.
            objectiveItemList = new List<EventQuestObjectiveItem>(objectiveGroup.GetComponentsInChildren<EventQuestObjectiveItem>());
            rewardItemList = new List<RewardItem>();
            // Each child must have a RewardIcon below it and a child named Text that carries a
            // Text component.
            for(int i = 0; i < rewardGroup.childCount; i++)
            {
                rewardItemList.Add(new RewardItem()
                {
                    Root = rewardGroup.GetChild(i).gameObject,
                    RewardIcon = rewardGroup.GetChild(i).GetComponentInChildren<RewardIcon>(),
                    CountText = rewardGroup.GetChild(i).FindChildByName("Text").GetComponent<Text>()
                });
            }
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // The argument must be an EventQuestScrollData; any other type gives null and the next
            // line throws.
            data = scrollData as EventQuestScrollData;
            var eventQuestData = data.EventQuestUIData;
            var objectiveList = data.ObjectiveDataList;

            titleText.SetTextTranslator(eventQuestData.TitleKey);
            commentText.SetTextTranslator(eventQuestData.CommentKey);
            // Reads the label right after its key is applied and hides the label when that text is
            // empty.
            commentText.SetActive(!commentText.text.IsNullOrEmpty());
            
            var progress = 0;
            var maxProgress = 0;
            // Objectives beyond the slot count are neither shown nor summed, and slots beyond the
            // objective count are hidden. For example, objectives at 3/5 and 5/5 give a progress
            // of 8 out of 10.
            for(int i = 0; i < objectiveItemList.Count; i++)
            {
                var item = objectiveItemList[i];

                if(i < objectiveList.Count)
                {
                    var objective = objectiveList[i];
                    item.SetActive(true);
                    item.SetData(objective);
                    progress += objective.ProgressCount;
                    maxProgress += objective.MaxCount;
                }
                else
                {
                    item.SetActive(false);
                }
            }

            // Clamps the total rather than each objective, so 12 of 10 shows 100%, while 8 of 10
            // floors to 80%.
            progress = Mathf.Min(progress, maxProgress);
            progressText.text = string.Format("{0}%", Mathf.FloorToInt((float)progress / maxProgress * 100));

            // 버튼 상황에 따른 버튼 셀렉터 업데이트
            var isEnableButton = !data.IsReceive && !objectiveList.Exists(x => x.ProgressCount < x.MaxCount);
            receiveButtonSelector.Set(isEnableButton ? "On" : "Off");
            receiveButton.interactable = isEnableButton;
            // SetState runs after the button is set, so a received row always ends with its button
            // Off.
            SetState();
            SetRewardList();
        }

        private void SetState()
        {
            if(data.IsReceive == true)
            {
                selector.Set("EventQuestCompleted");
                receiveButtonSelector.Set("Off");
            }
            else
            {
                // Among unreceived rows, only the first child of the parent shows the default
                // state; every later row shows as locked, whatever its progress.
                var index = transform.GetSiblingIndex();
                if(index == 0)
                {
                    selector.Set("EventQuestDefault");
                }
                else
                {
                    selector.Set("EventQuestLocked");
                }
            }
        }

        private void SetRewardList()
        {
            var rewardList = data.EventQuestUIData.RewardList;
            // Rewards beyond the slot count are dropped, and unused slots are hidden.
            for(int i = 0; i < rewardItemList.Count; i++)
            {
                var rewardUI = rewardItemList[i];
                if(i < rewardList.Count)
                {
                    var reward = rewardList[i];
                    rewardUI.Root.SetActive(true);
                    rewardUI.RewardIcon.SetData(reward);
                    rewardUI.CountText.CheckDefaultFont().text = reward.Count.ToString();
                }
                else
                {
                    rewardUI.Root.SetActive(false);
                }
            }
        }
    }
}
