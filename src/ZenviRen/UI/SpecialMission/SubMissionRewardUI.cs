/*
 * Fills a sub-mission reward panel from an Initialize message: a clear-count text, a star state
 * named after the difficulty, and a row of gauges gathered in Awake. Every gauge but the last
 * covers one period of clears and uses the Key_Repeat reward. The last covers the rest up to the
 * maximum and uses Key_Complete. Each gauge gets a fill ratio and a Locked, Received or Current
 * state, and the shared hasCurrent flag lets only the first qualifying gauge become Current.
 */
using Melvezo;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
    public class SubMissionRewardUI : MVUIPartBehaviour
    {
        #region Message

        public class Initialize : MessageBase
        {
            public string Key { get; set; }
            public int ChapterIndex { get; set; }
            public StageDifficulty StageDifficulty { get; set; }
            public int ClearCount { get; set; }
            public int TotalCount { get; set; }
            public ProgressRewardData Rewards { get; set; }
            public ProgressRewardRow CollectionRow { get; set; }
            public string RewardImage { get; set; }

        }

        [Handler]
        void OnHandler(Initialize msg)
        {
            var clearCount = msg.ClearCount;
            subMissionCountText.CheckDefaultFont().text = $"{clearCount} / {msg.TotalCount}";
            subMissionSelector.Set(msg.StageDifficulty.ToString());

            bool hasCurrent = false;
            for (int waveIdx = 0; waveIdx < starCollectionGaugeList.Count - 1; ++waveIdx)
            {
                // A null period makes each step span the whole max.
                var per = msg.Rewards.period ?? msg.Rewards.max;
                var maxOneSting = (waveIdx + 1) * per;
                // Example: period 5 and 12 clears give gauge 0 a ratio of 2.4, gauge 1 a ratio of
                // 1.4 and gauge 2 a ratio of 0.4; the ratio is not clamped to 1.
                var clearOneSting = Mathf.Max(clearCount - waveIdx * per, 0);
                var ratio = (float)clearOneSting / (float)per;
                var rewardState = SpecialMissionCollectionGauge.RewardState.Locked;
                if (msg.CollectionRow != null)
                {
                    // With lastReward 10 and period 5 the threshold is 15: gauges ending at 5 and
                    // 10 are Received, and the one ending at 15 becomes Current once it is full.
                    var rewardLastNum = msg.CollectionRow.lastReward + per;
                    if (maxOneSting < rewardLastNum)
                    {
                        rewardState = SpecialMissionCollectionGauge.RewardState.Received;
                    }
                    else if (maxOneSting >= rewardLastNum && ratio >= 1.0f && !hasCurrent)
                    {
                        rewardState = SpecialMissionCollectionGauge.RewardState.Current;
                        hasCurrent = true;
                    }
                }
                else if (waveIdx == 0 && ratio >= 1.0f && !hasCurrent)
                {
                    // With no collection row only the first gauge can become Current, once its
                    // period is full.
                    rewardState = SpecialMissionCollectionGauge.RewardState.Current;
                    hasCurrent = true;
                }

                var rewardDataRepeat = RewardDataRepository.GetRewardData(msg.Key + "_Repeat");
                starCollectionGaugeList[waveIdx].SetData(msg.Key, msg.ChapterIndex, ratio, rewardDataRepeat, rewardState, msg.RewardImage);
            }

            var totalPer = msg.Rewards.period ?? msg.Rewards.max;
            var finalWaveIdx = starCollectionGaugeList.Count - 1;
            var finalClearedCount = Mathf.Max(clearCount - finalWaveIdx * totalPer, 0);
            // The last gauge spans from finalWaveIdx times the period up to max; with four gauges,
            // period 5 and max 20 it covers 15 to 20, so 18 clears give 3 / 5 = 0.6.
            var finalRatio = finalClearedCount / ((float)msg.Rewards.max - (float)(finalWaveIdx * totalPer));
            var finalrewardState = SpecialMissionCollectionGauge.RewardState.Locked;

            var module = GameSystem.FindModule<CollectionModule>();
            if (msg.CollectionRow != null)
            {
                var isMaxLastReward = msg.CollectionRow.lastReward >= msg.Rewards.max;
                // Received needs both a last claimed reward that reached max and no acquirable
                // reward for this clear count according to the collection module.
                if (isMaxLastReward && !module.IsAcquirable(msg.CollectionRow, msg.Rewards, clearCount))
                {
                    finalrewardState = SpecialMissionCollectionGauge.RewardState.Received;
                }
                else if (msg.TotalCount == msg.Rewards.max && finalRatio >= 1.0f && !hasCurrent)
                {
                    // Current also needs the total count to equal max and no earlier Current
                    // gauge; without a collection row the last gauge stays Locked.
                    finalrewardState = SpecialMissionCollectionGauge.RewardState.Current;
                    hasCurrent = true;
                }
            }

            var finalRewardDataComplete = RewardDataRepository.GetRewardData(msg.Key + "_Complete");
            starCollectionGaugeList[finalWaveIdx].SetData(
                msg.Key,
                msg.ChapterIndex,
                finalRatio,
                finalRewardDataComplete,
                finalrewardState,
                msg.RewardImage);
        }
        #endregion

        #region Scene Object

        [SceneObject("./StarIcon")]
        StatusSelector subMissionSelector;

        [SceneObject("./Text_NumberOfCards")]
        Text subMissionCountText;

        #endregion

        List<SpecialMissionCollectionGauge> starCollectionGaugeList;

        protected override void Awake()
        {
            base.Awake();
            // Hierarchy order decides which gauge is which step, and the last one found becomes
            // the final gauge.
            starCollectionGaugeList = new List<SpecialMissionCollectionGauge>(GetComponentsInChildren<SpecialMissionCollectionGauge>());
        }
    }
}
