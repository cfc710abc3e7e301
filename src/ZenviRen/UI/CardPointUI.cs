/*
 * Fills a card point gauge from point and max: a bar, a percentage, a count, and an upgradeable or
 * not upgradeable state. It then rebuilds a row of reward buttons and refreshes the background
 * layout. The inspector test buttons call SetData with sample values.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Melvezo;
using IxmeZa;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI
{
    public partial class CardPointUI : MVUIPartBehaviour
    {
        [SceneObject("./Background")]
        private RelativeLayout relativeLayout = null;

        [SceneObject("./Content")]
        private HorizontalLayoutGroup content = null;

        /// <summary>
        /// This selector and progressBar are both bound to the same GaugeBar object.
        /// </summary>
        [SceneObject("./GaugeBar")]
        private StatusSelector gagueSelector;

        [SceneObject("./GaugeBar")]
        private MVProgressBar progressBar = null;

        [SceneObject("./GaugeBar/Text")]
        private Text gaugeText = null;

        [SceneObject("./CardCountText")]
        private Text countText = null;

        [SceneObject("./RewardGroup")]
        private Transform rewardGroup = null;

        public void SetData(int point, int max, bool notice, params RewardButton.Data[] rewardDatas)
        {
            // Only exact equality counts as full, so a point above max still shows UnUpgradeable.
            gagueSelector.Set(point != max ? "UnUpgradeable" : "Upgradeable");

            progressBar.Value = (float)point / (float)max;
            // The percentage is not rounded: 5 of 10 shows "50%", but 1 of 3 shows several decimal
            // places.
            FontManager.CheckDefaultFont(gaugeText).text = string.Format("{0}%", (float)point / (float)max * 100);

            FontManager.CheckDefaultFont(countText).text = string.Format("{0}/{1}", point, max);

            // gaugeFullText appears only when notice is true and the gauge is exactly full.
            gaugeFullText.SetActive(notice && point == max);

            rewardGroup.ClearChildren();
            // Because rewardDatas is params, passing null explicitly gives null and a spacing of
            // 0. Passing no rewards at all gives an empty array, which takes this branch with no
            // buttons and a spacing of 15.
            if (rewardDatas != null)
            {
                var rewardButtonOrigin = BundleResources.Load<RewardButton>(UIPrefabPath.RewardButton);
                foreach (var data in rewardDatas)
                {
                    var newButton = GameObject.Instantiate(rewardButtonOrigin, rewardGroup);
                    newButton.SetData(data);
                }

                content.spacing = 15;
            }
            else
            {
                content.spacing = 0;
            }

            // Called last so the background layout is recomputed after the texts, buttons and
            // spacing have changed.
            relativeLayout.UpdateNow();
        }

        /// <summary>
        /// Odin's Button attribute lets these run from the inspector. Test 1 shows a half-full
        /// gauge and test 2 a full one with the notice on.
        /// </summary>
        [Button]
        private void SetTestData1()
        {
            SetData(5, 10, true, null);
        }

        [Button]
        private void SetTestData2()
        {
            SetData(10, 10, true, null);
        }

        [Button]
        private void SetTestData3()
        {
            SetData(5, 10, false,
                new RewardButton.Data() { RewardType = "Gold", RewardName = "Gold", RewardCount = 100, RewardState = RewardButton.RewardState.Locked },
                new RewardButton.Data() { RewardType = "Gold", RewardName = "Gold", RewardCount = 200, RewardState = RewardButton.RewardState.Locked });
        }

        [Button]
        private void SetTestData4()
        {
            SetData(10, 10, false,
                new RewardButton.Data() { RewardType = "Gold", RewardName = "Gold", RewardCount = 100, RewardState = RewardButton.RewardState.Current, OnRequestReward = () => new ModalModule.OpenDialogueMessage() { Description = "보상획득 미구현", ConfirmText="확인" }.Dispatch() },
                new RewardButton.Data() { RewardType = "Gold", RewardName = "Gold", RewardCount = 200, RewardState = RewardButton.RewardState.Current, OnRequestReward = () => new ModalModule.OpenDialogueMessage() { Description = "보상획득 미구현", ConfirmText="확인" }.Dispatch() });
        }
    }
}
