/*
 * One day cell in the attendance grid. SetData fills its state, day label, icon and count, and
 * keeps the reward info and weekly flag. A click dispatches RequestReward with that info and then
 * disables the button.
 */
using System;
using EvtaRel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class AttendanceRewardItem_new : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private StateSelector.StateSelector_V3 stateSelector;

        [SceneObject("./Button")]
        private Button button;

        [SceneObject("./Text_Date")]
        private Text dateText;

        [SceneObject("./RewardIcon")]
        private RewardIcon rewardIcon;

        [SceneObject("./Text_Amount")]
        private Text countText;

        AttendanceRewardInfo info;
        bool weekly;

        protected override void Awake()
        {
            base.Awake();

            button.onClick.AddListener(() =>
            {
                ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, button.gameObject);
                // The click sound plays first; info stays null until SetData receives non-null
                // data, and in that case no request is sent.
                if (info == null)
                    return;

                new AttendanceCheckMessage.RequestReward
                {
                    IsWeekly = weekly,
                    RewardNameKey = info.RewardNameKey,
                    currentIndex = info.CurrentIndex,
                }.Dispatch();

                // Disabled after dispatching to block duplicate requests; only a later SetData
                // with state Current enables it again.
                button.interactable = false;
            });
        }

        public void SetData(ProductData data, int index, AttendanceRewardState state, AttendanceRewardInfo info, bool weekly)
        {
            // Empty slot: only the Locked state is applied, and the earlier info, button and texts
            // are left unchanged.
            if (data == null)
            {
                stateSelector.Set(AttendanceRewardState.Locked.ToString());//空的
                return;
            }
            this.info = info;

            this.weekly = weekly;
            stateSelector.Set(state.ToString());
            // Only the Current day is clickable.
            this.button.interactable = state == AttendanceRewardState.Current;
            // Two-digit day label, for example 3 becomes "03".
            this.dateText.CheckDefaultFont().text = index.ToString("00");
            this.rewardIcon.SetData(data.Type, data.Name, data.Image);
            this.countText.CheckDefaultFont().text = data.Count.ToString();
        }
    }
}
