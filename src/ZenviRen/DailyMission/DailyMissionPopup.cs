/*
 * Popup that lists daily missions, driven by the Show and Hide messages. Show sorts the missions
 * into reward-ready, in-progress, not-started and rewarded groups, in that display order. It then
 * drops entries that are disabled or lead somewhere locked, and feeds the rest to the scroll list.
 * A first Show opens the popup. A refresh Show, sent after a reward is claimed, only rebuilds the
 * list in the popup already open. IsShowing follows the base class's open and close callbacks.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Localization;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DailyMission
{
    public partial class DailyMissionPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public Dictionary<string, Data.DailyMissionItem> DailyMissions;
            public bool IsRefresh;
        }

        public class Hide : MessageBase
        {
        }

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        [SceneObject("./CloseButton")]
        Button closeButton;

        /// <summary>
        /// Static, so the controller can check it without a popup reference.
        /// </summary>
        public static bool IsShowing { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, closeButton);
            });

            scrollRect.Init();

            OnOpen = () => IsShowing = true;
            OnClose = () => IsShowing = false;

            // Starts hidden; the Show handler activates the object.
            gameObject.SetActive(false);
        }

        [Handler]
        void OnHandler(Show msg)
        {
            gameObject.SetActive(true);
            // A refresh resets the scroll list before new data is set on it.
            if (msg.IsRefresh)
            {
                scrollRect.Init();
            }

            List<Data.DailyMissionItem> goalList = new List<Data.DailyMissionItem>();
            List<Data.DailyMissionItem> enableList = new List<Data.DailyMissionItem>();
            List<Data.DailyMissionItem> readyList = new List<Data.DailyMissionItem>();
            List<Data.DailyMissionItem> finishList = new List<Data.DailyMissionItem>();
            Queue<Data.DailyMissionItem> missions = new Queue<Data.DailyMissionItem>(msg.DailyMissions.Values);
            while (missions.Count > 0)
            {
                Data.DailyMissionItem item = missions.Dequeue();
                // Checks run in order, so a rewarded mission goes to finishList even though its
                // count reached the objective.
                if (item.IsDone)
                    // 완료
                {
                    finishList.Add(item);
                }
                else if (item.CurrentCount >= item.Data.ObjectiveCount)
                    // 목표 도달
                {
                    // Reached but not rewarded, e.g. CurrentCount 5 with ObjectiveCount 5.
                    goalList.Add(item);
                }
                else if (item.CurrentCount == 0) // 시작 안함
                {
                    readyList.Add(item);
                }
                else // 진행중
                {
                    enableList.Add(item);
                }
            }

            List<Data.DailyMissionItem> DisplayList = new List<Data.DailyMissionItem>(); // 스크롤리스트에 표시될 데이타
            DisplayList.AddRange(goalList);
            DisplayList.AddRange(enableList);
            DisplayList.AddRange(readyList);
            DisplayList.AddRange(finishList);

            // 비활성이나 이동할 위치가 닫혀있으면 데이타에서 제거한다.
            DisplayList.RemoveAll(data =>
            {
                if (data.IsDisable == true)
                {
                    return true;
                }

                var state = data.Data.MoveTo;
                // The unlock check uses the mission's target state as the progress key.
                var isAvailableProgress = new UnlockMessage.IsAvailableProgressQuery(state, false);
                if (isAvailableProgress.Query() == true && isAvailableProgress.IsAvailable == false)
                {
                    return true;
                }
                var featureOption = FeatureMatrix.Get(state.ToString());
                // Also drops entries whose target state is switched off in the feature matrix.
                return featureOption == FeatureOption.Disable;
            });

            List<IScrollItemData> missionDataList = new List<IScrollItemData>();
            foreach (var item in DisplayList)
            {
                missionDataList.Add(item);
            }

            scrollRect.SetData(missionDataList, 0f, 0);
            // The empty-state object shows only when every mission was filtered out.
            noData.SetActive(DisplayList.Count == 0);

            // A refresh leaves the popup as it is instead of calling Open again.
            if (!msg.IsRefresh)
            {
                Open();
            }
        }

        [Handler]
        void OnHandler(Hide msg)
        {
            Close();
        }
    }
}
