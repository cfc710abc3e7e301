/*
 * Shows a duel result panel with rank, turn count, new-record markers and a button that opens a
 * cumulative reward popup. Awake wires the button and hides the panel. Initialize fills the panel,
 * shows it, and saves the stage id and reward list that the click handler later passes to the
 * popup.
 */
using System.Collections.Generic;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Sound.SoundModule;

namespace ZenviRen.UI.DuelResult
{
    public partial class InfinityRewardUI : MVUIPartBehaviour
    {
        [SceneObject("./RankNumberText")]
        private Text rankText = null;

        [SceneObject("./CumulativeNumberText")]
        private Text turnText = null;

        [SceneObject("./Button_CumulativeReward")]
        private Button totalRewardButton = null;

        private int stageId = 0;
        /// <summary>
        /// Read through Count in Initialize, so it must not be null there.
        /// </summary>
        private List<ProductData> totalRewardList = null;

        protected override void Awake()
        {
            base.Awake();
            totalRewardButton.onClick.AddListener(OnClicked_TotalRewardButton);
            gameObject.SetActive(false);
        }

        public void Initialize(int stageId, int rank, int turn, bool rankRecord, bool waveRecord, bool turnRecord, List<ProductData> totalRewardList)
        {
            this.stageId = stageId;
            this.totalRewardList = totalRewardList;

            // A rank of zero or below hides the group, but the rank text is still written: 0 hides
            // it, 3 shows it.
            rankInfoGroup.SetActive(rank > 0);

            rankText.text = rank.ToString();
            turnText.text = turn.ToString();

            rankNewRecord.SetActive(rankRecord);
            turnNewRecord.SetActive(turnRecord);
            waveNewRecord.SetActive(waveRecord);
            
            // An empty reward list hides the button.
            totalRewardButton.SetActive(totalRewardList.Count > 0);

            gameObject.SetActive(true);
        }

        private void OnClicked_TotalRewardButton()
        {
            PlayUISound(UISound.Click, totalRewardButton.gameObject);
            // Uses the values saved by the latest Initialize call.
            new ModalModule.OpenInfinityTotalRewardPopup
            {
                StageId = this.stageId,
                RewardList = this.totalRewardList,
            }.Dispatch(null);
        }
    }
}
