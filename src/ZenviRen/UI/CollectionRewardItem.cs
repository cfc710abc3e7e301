/*
 * Draws one reward milestone in a collection's progress track: a gauge segment, the milestone
 * value, the reward icon with its amount, and a state for the claim button. Pressing the claim
 * button sends a RequestReward message with the collection name. Further presses are then ignored
 * until SetData is called again.
 */
namespace ZenviRen.UI
{
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    using Melvezo;
    using ZenviRen.Data;
    using RewardData = ZenviRen.Data.RewardData;
    using EvtaRel.Data;
    using static ZenviRen.Data.DB;
    using DG.Tweening;
    using ZenviRen.Sound;
    using ZenviRen.Localization;

    public class CollectionRewardItem : MVUIPartBehaviour
    {
        public class RequestReward : MessageBase
        {
            public string Name;
        }

        /// <summary>
        /// The enum names are passed as strings to the reward selector, so they must match that
        /// selector's state names.
        /// </summary>
        public enum RewardState { Locked, Current, Received }

        /// <summary>
        /// The same child object supplies both the gauge's visual state selector and its progress
        /// bar.
        /// </summary>
        [SceneObject("./CardCollectionGauge")]
        StatusSelector gaugeSelector;
        [SceneObject("./CardCollectionGauge")]
        MVProgressBar progressBar;

        [SceneObject("./Text_GaugeMax")]
        Text gaugeMaxText;
        [SceneObject("./StarRewardsItem")]
        StatusSelector rewardSelector;
        [SceneObject("./StarRewardsItem/Background")]
        Button rewardButton;
        [SceneObject("./RewardIcon")]
        RewardIcon rewardIcon;
        [SceneObject("./Text_Amount")]
        Text amountText;

        string collectionName;
        /// <summary>
        /// Blocks repeated reward requests after one has been sent. It is cleared only by SetData.
        /// </summary>
        bool isLoading;

        protected override void Awake()
        {
            base.Awake();

            rewardButton.onClick.AddListener(Button_Reward);
        }

        public void SetData(string collectioName_, RewardData rewardData, int gaugeMax, float gaugeValue, RewardState rewardState, string rewardImage)
        {
            collectionName = collectioName_;

            isLoading = false;
            var gaugeState = "Complete";
            // A value of exactly 0 gives "Blank", any other value below 1 gives "Progress", and 1
            // or more gives "Complete". For example, 0.4 shows "Progress".
            if (gaugeValue == 0f)
                gaugeState = "Blank";
            else if (gaugeValue < 1f)
                gaugeState = "Progress";
            gaugeSelector.Set(gaugeState);
            progressBar.Value = gaugeValue;

            gaugeMaxText.CheckDefaultFont().text = gaugeMax.ToString();
            rewardSelector.Set(rewardState.ToString());

            // Only the first basic reward slot of the reward row is displayed.
            rewardIcon.SetData(rewardData.BasicRewardType1, rewardData.BasicRewardName1, rewardImage);
            amountText.CheckDefaultFont().text = rewardData.BasicRewardCount1.ToString();
        }

        public void SetGaugeMaxWidth(float width)
        {
            progressBar.MaxWidth = width;
        }

        void Button_Reward()
        {
            // Stops a second tap from sending another request while the first one has not yet been
            // answered by a fresh SetData.
            if (isLoading)
                return;
            isLoading = true;

            new RequestReward()
            {
                Name = collectionName,
            }.Dispatch();

            SoundModule.PlayUISound(UISound.Confirm, rewardButton);
        }
    }
}
