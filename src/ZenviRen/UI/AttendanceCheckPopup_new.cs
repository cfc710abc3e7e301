/*
 * Popup showing attendance rewards on a monthly tab and a weekly tab. Awake wires the close,
 * tab-change and complete-reward buttons to dispatch messages, and collects the reward item
 * widgets under each group. Initialize must run before any update message, because it resolves the
 * two tab red-dot selectors and picks the starting tab before opening. UpdateAttendanceCheckPopup
 * either switches tabs or stores a new AttendanceRewardInfo and redraws the current tab through
 * InitMonthly or InitWeekly. Both of these fill the day items with SetRewardData and set the
 * complete-reward area.
 */
using System;
using System.Collections.Generic;
using ZenviRen.UI.Tab;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using IxmeZa;
using ZenviRen.Localization;
using ZenviRen.Protocol;

namespace ZenviRen.UI
{
    public partial class AttendanceCheckPopup_new : BasePopup
    {
        #region Widget

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./TabUI")]
        TabUI tabUI;

        [SceneObject("./MonthlyGroup")]
        private Transform monthlyGroup;

        [SceneObject("./MonthlyGroup/ScrollRect/Content")]
        private GridLayoutGroup monthGrid;

        [SceneObject("./MonthlyGroup/RewardIcon")]
        private RewardIcon monthCompRewardIcon;

        [SceneObject("./MonthlyGroup/Text_EventSubject")]
        private Text monthCompSubjectText;

        [SceneObject("./MonthlyGroup/Text_EventComment")]
        private Text monthCompCommentText;

        [SceneObject("./MonthlyGroup/ReceiveButton")]
        private Button monthCompRewardButton;

        [SceneObject("./WeeklyGroup")]
        private Transform weeklyGroup;

        [SceneObject("./WeekEventImage")]
        private Image weekCompImage;

        [SceneObject("./WeeklyGroup/Text_EventSubject 1")]
        private Text weekCompSubjectText1;

        [SceneObject("./WeeklyGroup/Text_EventComment")]
        private Text weekCompCommentText;

        [SceneObject("./WeeklyGroup/ReceiveGroup")]
        private StateSelector.StateSelector_V3 weekCompRewardSelector;

        [SceneObject("./WeeklyGroup/ReceiveButton")]
        private Button weekCompRewardButton;

        [SceneObject("./WeeklyGroup/RewardIcon")]
        private RewardIcon weekCompRewardIcon;

        [SceneObject("./Button_Close")]
        private Button closeButton;

        #endregion

        /// <summary>
        /// Widgets in hierarchy order; position in the list is the zero-based day index used by
        /// SetRewardData.
        /// </summary>
        List<AttendanceRewardItem_new> monthlyRewardItemList;
        List<AttendanceRewardItem_new> weeklyRewardItemList;
        /// <summary>
        /// Latest reward state from an update message; it is also passed on to every item so that a
        /// click can request its reward.
        /// </summary>
        AttendanceRewardInfo rewardInfo;
        StatusSelector monthlyToggleStatusSelector;
        StatusSelector weeklyToggleStatusSelector;

        /// <summary>
        /// Stays Monthly until the tab control reports a change, and decides which group an update
        /// message redraws.
        /// </summary>
        AttendanceCheckMessage.Tab currentTab = AttendanceCheckMessage.Tab.Monthly;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(global::ZenviRen.Sound.UISound.Cancel,bgTrigger.gameObject);
            });
            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(global::ZenviRen.Sound.UISound.Cancel,closeButton.gameObject);
            });
            tabUI.onValueChange.AddListener(index =>
            {
                // The tab index is cast directly, so the Tab enum values must match the toggle
                // indices (0 is weekly, 1 is monthly, as Initialize uses them).
                currentTab = (AttendanceCheckMessage.Tab) index;
                new AttendanceCheckModule.RefreshCall
                {
                    IsWeekly = currentTab == AttendanceCheckMessage.Tab.Weekly,
                }.Dispatch(null);
            });
            monthCompRewardButton.onClick.AddListener(() =>
            {
                // Disabled before dispatching so repeated clicks cannot send duplicate requests;
                // InitMonthly recomputes interactable on the next redraw.
                monthCompRewardButton.interactable = false;
                new AttendanceCheckMessage.RequestCompReward
                {
                    IsWeekly = false,
                    RewardNameKey = string.Empty
                }.Dispatch(null);
            });
            weekCompRewardButton.onClick.AddListener(() =>
            {
                weekCompRewardButton.interactable = false;
                new AttendanceCheckMessage.RequestCompReward
                {
                    IsWeekly = true,
                    RewardNameKey = string.Empty
                }.Dispatch(null);
            });


            // Passing true also includes inactive children, so hidden day cells are counted too.
            monthlyRewardItemList = new List<AttendanceRewardItem_new>(monthlyGroup.GetComponentsInChildren<AttendanceRewardItem_new>(true));
            weeklyRewardItemList = new List<AttendanceRewardItem_new>(weeklyGroup.GetComponentsInChildren<AttendanceRewardItem_new>(true));
        }

        /// <summary>
        /// Opens the weekly tab only when the week period is active and the weekly reward is not
        /// yet received, and clears the monthly mark. Otherwise it opens monthly and sets the
        /// weekly mark from isWeekRewardReceive. Example: not received and outside the period gives
        /// the monthly tab with the weekly mark on.
        /// </summary>
        public void Initialize(bool isMonthRewardReceive, bool isWeekRewardReceive, bool isWeekPeriod)
        {
            // Toggle 1 is monthly and toggle 0 is weekly; these selectors must be set before any
            // handler or Init method uses them.
            monthlyToggleStatusSelector = tabUI.GetToggleByIndex(1).GetComponent<StatusSelector>();
            weeklyToggleStatusSelector = tabUI.GetToggleByIndex(0).GetComponent<StatusSelector>();

            if (isWeekRewardReceive == false && isWeekPeriod)
            {
                tabUI.SetIndex(0, true);
                monthlyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
            }
            else
            {
                tabUI.SetIndex(1, true);

                var status = isWeekRewardReceive ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON;
                weeklyToggleStatusSelector.Set(status);
            }
            // The tab background is shown only during the weekly event period.
            tabBG.SetActive(isWeekPeriod);
            new global::Melvezo.ToyModule.CreateTapjoyPlacement
            {
                placementID = "EnterAttendance"
            }.Dispatch();
            Open();
        }

        /// <summary>
        /// Closes through QuickClose instead of the Close used by the buttons.
        /// </summary>
        [Handler]
        void OnHandler(AttendanceCheckMessage.CloseAttendanceCheckPopup msg)
        {
            QuickClose();
        }

        /// <summary>
        /// A message with ChangeTab set only switches the tab and clears that tab's red dot. Any
        /// other message replaces rewardInfo and redraws the tab that is current.
        /// </summary>
        [Handler]
        void OnHandle(AttendanceCheckMessage.UpdateAttendanceCheckPopup msg)
        {
            if (msg.ChangeTab != null)
            {
                tabUI.SetIndex((int) msg.ChangeTab, true);
                if (msg.ChangeTab == AttendanceCheckMessage.Tab.Monthly && msg.ChangeTab != null)
                {
                    monthlyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                }
                else
                {
                    // Any tab value other than Monthly clears the weekly mark.
                    weeklyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                }
            }
            else
            {
                rewardInfo = msg.RewardInfo;

                if (currentTab == AttendanceCheckMessage.Tab.Monthly)
                {
                    InitMonthly();
                }
                else
                {
                    InitWeekly();
                }
            }
        }

        /// <summary>
        /// Sets each widget's state: indices below currentIndex are Received; the index equal to it
        /// is Current, or Received if isReceive is set; higher indices are Locked. Example with
        /// currentIndex 2 and isReceive false: days 1 and 2 received, day 3 current, the rest
        /// locked. Widgets beyond the reward count get null data and show as empty locked cells.
        /// </summary>
        void SetRewardData(List<AttendanceRewardItem_new> itemList, Data.AttendanceRewardGroupData rewardGroup, int currentIndex, bool isReceive)
        {
            List<ProductData> rewardList = rewardGroup.DailyRewards;
            // Iterates over the widgets, not the rewards, so any rewards beyond the widget count
            // are never shown.
            for (int index = 0; index < itemList.Count; index++)
            {
                AttendanceRewardState state = AttendanceRewardState.Locked;

                if (index < rewardList.Count)
                {
                    ProductData item = rewardList[index];

                    if (index < currentIndex)
                        state = AttendanceRewardState.Received;
                    else if (index == currentIndex)
                        state = isReceive ? AttendanceRewardState.Received : AttendanceRewardState.Current;
                    else
                        state = AttendanceRewardState.Locked;

                    // index + 1 is the one-based day number shown on the item.
                    itemList[index].SetData(item, index + 1, state, rewardInfo, currentTab == AttendanceCheckMessage.Tab.Weekly);
                }
                else
                {
                    itemList[index].SetData(null, index + 1, state, rewardInfo, currentTab == AttendanceCheckMessage.Tab.Weekly);
                }
            }
        }

        void InitMonthly()
        {
            monthlyGroup.SetActive(true);
            weeklyGroup.SetActive(false);

            // With no rewardInfo, or no reward group for its key, only the group visibility
            // changes and the previous contents stay.
            if (rewardInfo != null)
            {
                var rewardGroup = Data.DB.AttendanceRewardDataRepository.FindRewards(AttendanceRewardType.Monthly, rewardInfo.RewardNameKey);

                if (rewardGroup != null)
                {
                    SetRewardData(monthlyRewardItemList, rewardGroup, rewardInfo.CurrentIndex, rewardInfo.IsReceive);

                    // Scrolls the grid so the current day's row comes into view. It treats
                    // constraintCount as items per row: row = CurrentIndex / constraintCount
                    // (integer division), endValue = cellHeight * row + spacing * (row + 1).
                    // Example: cell 100, spacing 10, 7 per row, index 15 gives row 2 and 230.
                    RectTransform rectTf = monthGrid.transform as RectTransform;
                    var cellHeight = monthGrid.cellSize.y;
                    var spacing = monthGrid.spacing.y;
                    var row = (rewardInfo.CurrentIndex / monthGrid.constraintCount);
                    var endValue = cellHeight * row + spacing * (row + 1);
                    
                    {
                        // Eases anchoredPosition.y to endValue over 0.5 s with OutExpo, changing
                        // only y.
                        var sequence = DOTween.Sequence();
                        sequence.Append(DOTween.To(
                            getter: () => rectTf.anchoredPosition.y,
                            setter: y => rectTf.anchoredPosition = rectTf.anchoredPosition.OverrideY(y),
                            endValue: endValue,
                            duration: 0.5f
                        ).SetEase(Ease.OutExpo));
                        sequence.Play();
                    }

                    // The other tab's red dot follows the module's unreceived state, and the
                    // visible tab's dot is cleared.
                    var module = GameSystem.FindModule<AttendanceCheckModule>();
                    var weeklyRedDotStatus = module.IsRewardNotReceived(AttendanceRewardType.Weekly) ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;

                    weeklyToggleStatusSelector.Set(weeklyRedDotStatus);
                    monthlyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);

                    var completeReward = rewardGroup.CompleteReward;
                    monthCompRewardIcon.SetData(completeReward.Type, completeReward.Name, completeReward.Image);

                    // WeekEventImage sits outside both groups, so each tab must set its visibility
                    // explicitly.
                    weekCompImage.SetActive(false);
                    
                    // Shows the day number as CurrentIndex + 1.
                    monthCompSubjectText.SetTextTranslator(rewardGroup.TitleKey, rewardInfo.CurrentIndex + 1);
                    monthCompCommentText.SetTextTranslator(rewardGroup.DescKey, rewardGroup.DailyRewards.Count, completeReward.GetDisplayNameWithCount());
                    // Enabled only when every day is done and the complete reward is not yet
                    // taken. Example: 28 daily rewards, CurrentIndex 28, IsReceive false gives an
                    // enabled button.
                    monthCompRewardButton.interactable = (rewardInfo.CurrentIndex == rewardGroup.DailyRewards.Count && rewardInfo.IsReceive == false);
                }
            }
        }

        /// <summary>
        /// Weekly counterpart of InitMonthly. It has no scroll tween and additionally shows the
        /// event image and the event period.
        /// </summary>
        void InitWeekly()
        {
            monthlyGroup.SetActive(false);
            weeklyGroup.SetActive(true);

            if (rewardInfo != null)
            {
                var rewardGroup = Data.DB.AttendanceRewardDataRepository.FindRewards(AttendanceRewardType.Weekly, rewardInfo.RewardNameKey);

                if (rewardGroup != null)
                {
                    SetRewardData(weeklyRewardItemList, rewardGroup, rewardInfo.CurrentIndex, rewardInfo.IsReceive);

                    var module = GameSystem.FindModule<AttendanceCheckModule>();
                    var monthlyRedDotStatus = module.IsRewardNotReceived(AttendanceRewardType.Monthly) ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;

                    monthlyToggleStatusSelector.Set(monthlyRedDotStatus);
                    weeklyToggleStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);

                    weekCompImage.SetActive(true);
                    // Loads the event image from bundle resources, sizes it natively, then moves
                    // it by the group's offset.
                    weekCompImage.sprite = BundleResources.Load<Sprite>(rewardGroup.ImagePath);
                    weekCompImage.SetNativeSize();
                    weekCompImage.rectTransform.anchoredPosition = (Vector2)rewardGroup.ImageOffset;

                    var startDate = rewardGroup.StartDate;
                    var endDate = rewardGroup.EndDate;

                    // The same attendance reset hour is shown for both the start and the end date
                    // of the period.
                    var resetHour = new EpochDateBorder.BorderAttendance().BorderTime.Hours;
                    weekEventPeriodText.SetStringFormatArgs(startDate.Year, startDate.Month, startDate.Day, resetHour, endDate.Year, endDate.Month, endDate.Day, resetHour);
                    weekEventPeriodText.ApplyTranslate();


                    var completeReward = rewardGroup.CompleteReward;
                    weekCompRewardIcon.SetData(completeReward.Type, completeReward.Name, completeReward.Image);

                    weekCompSubjectText1.SetTextTranslator(rewardGroup.TitleKey, rewardInfo.CurrentIndex + 1);
                    weekCompCommentText.SetTextTranslator(rewardGroup.DescKey, rewardGroup.DailyRewards.Count, rewardGroup.CompleteReward.GetDisplayNameWithCount());
                    // The weekly completion state uses the same all-days-done rule as monthly, but
                    // it is shown through the selector's "Enable" or "Disable" state.
                    weekCompRewardSelector.Set(rewardInfo.CurrentIndex == rewardGroup.DailyRewards.Count && rewardInfo.IsReceive == false ? "Enable" : "Disable");
                }
            }
        }
    }
}
