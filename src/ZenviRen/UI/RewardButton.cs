/*
 * Shows one reward entry: its received, current or locked state, its icon and its amount. A click
 * on the background asks for the reward through a callback supplied with the data. SetData is what
 * arms the button: it stores the data and clears the loading flag, and the click handler uses
 * both.
 */
using System;
using Melvezo;
using ZenviRen.UI.StateSelector;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class RewardButton : MVUIPartBehaviour
    {
        /// <summary>
        /// Names are used as selector state names directly, so the selector needs states called
        /// Received, Current and Locked.
        /// </summary>
        public enum RewardState
        {
            Received,
            Current,
            Locked,
        }

        public class Data
        {
            public string RewardType;
            public string RewardName;
            public int RewardCount;
            public string RewardImage;
            public RewardState RewardState;
            public Action OnRequestReward;
        }

        //---- Member Scene Objects ---- //
        [SceneObject("./")]
        private StateSelector_V3 rewardSelector = null;
        [SceneObject("./Background")]
        private Button rewardButton = null;
        [SceneObject("./RewardIcon")]
        private RewardIcon rewardIcon = null;
        [SceneObject("./Text_Amount")]
        private Text amountText = null;

        /// <summary>
        /// Set on the first click and cleared only by SetData, so the callback runs at most once
        /// per SetData call.
        /// </summary>
        private bool isLoading = false;
        private Data data = null;
        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();

            // The click handler reads data at click time, so it uses whatever SetData stored most
            // recently.
            rewardButton.onClick.AddListener(() => 
            {
                // Repeated clicks are ignored while a request is in flight, and no sound plays for
                // them.
                if (isLoading)
                    return;

                isLoading = true;
                data.OnRequestReward?.Invoke();

                SoundModule.PlayUISound(UISound.Confirm, rewardButton);
            });
        }

        public void SetData(Data data)
        {
            this.data = data;
            this.isLoading = false;
            // The state name comes from the enum member's name, e.g. RewardState.Current selects
            // "Current".
            rewardSelector.Set($"{data.RewardState.ToString()}");
            rewardIcon.SetData(data.RewardType, data.RewardName, data.RewardImage);
            amountText.CheckDefaultFont().text = data.RewardCount.ToString();
        }
    }
}
