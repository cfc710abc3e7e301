/*
 * Fills a card-collection reward panel from an Initailize message. It shows an owned/total
 * counter, one card view per collection card with unowned cards grayed out, and a row of reward
 * gauges. Every gauge except the last tracks a repeating reward earned once per period of cards;
 * the last gauge tracks the completion reward up to the collection maximum. Gauge states come from
 * the player's collection row, and at most one gauge on the whole panel is marked Current: the
 * first one that qualifies, in order.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using RewardData = ZenviRen.Data.RewardData;
using ZenviRen.UI.Modal;
using Melvezo;
using NPA;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI.SpecialMission
{
    public class CardRewardUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Carries the key used to look up rewards, the collection and owned card names, the reward
        /// thresholds and the player's progress row, which may be null.
        /// </summary>
        public class Initailize : MessageBase
        {
            public string Key { get; set; }
            public int ChapterIndex { get; set; }
            public List<string> CollectionCardNameList { get; set; }
            public List<string> HaveCardNameList { get; set; }
            public ProgressRewardData Rewards { get; set; }
            public ProgressRewardRow CollectionRow { get; set; }

            public string RewardImage { get; set; }
        }

        [SceneObject("./Text_NumberOfCards")]
        private Text gaugeText;

        [SceneObject("./SlotList")]
        private Transform slotListRoot;

        [SceneObject("./CardList")]
        private Transform cardListRoot;

        private List<CardView> cardViewList;

        /// <summary>
        /// Every gauge under this object, in hierarchy order; the last one is reserved for the
        /// completion reward.
        /// </summary>
        private List<SpecialMissionCollectionGauge> cardCollectionGaugeList;

        protected override void Awake()
        {
            base.Awake();

            cardViewList = new List<CardView>(cardListRoot.GetComponentsInChildren<CardView>());

            cardCollectionGaugeList = new List<SpecialMissionCollectionGauge>(GetComponentsInChildren<SpecialMissionCollectionGauge>());
        }

        [Handler]
        void OnHandler(Initailize msg)
        {
            int obtainCollectionCount = msg.HaveCardNameList.Count;
            // Counter text; for example, 3 owned out of 10 gives "3/10".
            gaugeText.CheckDefaultFont().text = string.Format("{0}/{1}", obtainCollectionCount, msg.CollectionCardNameList.Count);

            // Collection List.
            for (int i = 0; i < cardViewList.Count; i++)
            {
                // Card views and slot children are matched by index: a view that shows a card
                // hides its slot, and an unused view leaves the empty slot visible. Cards are
                // shown at level 1 and grayed out when their name is not in the owned list.
                if (i < msg.CollectionCardNameList.Count)
                {
                    CardData cardData = CardDataRepository.GetCardData(msg.CollectionCardNameList[i]);

                    cardViewList[i].SetActive(true);
                    cardViewList[i].Set(cardData, 1, 0);
                    cardViewList[i].IsGrayscale = !msg.HaveCardNameList.Exists(cardName => cardName == cardData.name);

                    slotListRoot.GetChild(i).SetActive(false);
                }
                else
                {
                    cardViewList[i].SetActive(false);
                    slotListRoot.GetChild(i).SetActive(true);
                }
            }

            // Lets only the first qualifying gauge, including the final one, be marked Current.
            bool setCurrRewardSlot = false;

            for (int i = 0; i < cardCollectionGaugeList.Count - 1; i++)
            {
                var period = msg.Rewards.period;
                // Without a period, the whole maximum counts as a single period.
                int period2 = (period.HasValue == false) ? msg.Rewards.max : period.Value;
                int gaugeCountMax = (i + 1) * period2;
                // Gauge i covers cards from i*period up to (i+1)*period, and its ratio may exceed
                // 1. Example: period 5 and 12 owned give ratios 2.4, 1.4 and 0.4 for gauges 0 to
                // 2.
                int gaugeCount = Mathf.Max((obtainCollectionCount) - (i * period2), 0);
                float gaugeCountRatio = (float)gaugeCount / period2;

                SpecialMissionCollectionGauge.RewardState rewardState = SpecialMissionCollectionGauge.RewardState.Locked;

                if (msg.CollectionRow != null)
                {
                    // Gauges whose threshold is below the last claimed reward plus one period are
                    // already received. Example: lastReward 5 and period 5 give 10. Gauge 0 (max
                    // 5) is Received, gauge 1 (max 10, ratio 1.4) becomes Current, and gauge 2
                    // stays Locked.
                    int lastRewardIndex = msg.CollectionRow.lastReward + period2;
                    if (gaugeCountMax < lastRewardIndex)
                    {
                        rewardState = SpecialMissionCollectionGauge.RewardState.Received;
                    }
                    else if (gaugeCountMax >= lastRewardIndex
                        && gaugeCountRatio >= 1.0f
                        && !setCurrRewardSlot)
                    {
                        rewardState = SpecialMissionCollectionGauge.RewardState.Current;
                        setCurrRewardSlot = true;
                    }
                }
                else
                {
                    // Without a progress row, only the first gauge can become Current.
                    if (i == 0 && gaugeCountRatio >= 1.0f && !setCurrRewardSlot)
                    {
                        rewardState = SpecialMissionCollectionGauge.RewardState.Current;
                        setCurrRewardSlot = true;
                    }
                }

                // All repeat gauges share the same reward, looked up by the key plus "_Repeat".
                var rewardData = RewardDataRepository.GetRewardData(msg.Key + "_Repeat");

                cardCollectionGaugeList[i].SetData(msg.Key, msg.ChapterIndex, gaugeCountRatio, rewardData, rewardState, msg.RewardImage);
            }

            var lastPeriod = msg.Rewards.period;
            int lastPeriodVal = (lastPeriod.HasValue == false) ? msg.Rewards.max : lastPeriod.Value;
            int maxIndex = cardCollectionGaugeList.Count - 1;
            int lastGaugeCount = Mathf.Max((obtainCollectionCount) - (maxIndex * lastPeriodVal), 0);
            // The last gauge spans whatever remains up to the maximum. Example: max 20, period 5
            // and four gauges give a span of 20 - 15 = 5, so 20 owned gives a ratio of 5/5 = 1.
            float lastGaugeRatio = (float)lastGaugeCount / (msg.Rewards.max - maxIndex * lastPeriodVal);

            SpecialMissionCollectionGauge.RewardState lastRewardState = SpecialMissionCollectionGauge.RewardState.Locked;

            if (msg.CollectionRow != null)
            {
                bool isLastStage = msg.CollectionRow.lastReward >= msg.Rewards.max;
                CollectionModule collectionModule = GameSystem.FindModule<CollectionModule>();

                // The final gauge is Received only when the row has reached the maximum and the
                // collection module reports nothing left to acquire; with no row it stays Locked.
                if (isLastStage && !collectionModule.IsAcquirable(msg.CollectionRow, msg.Rewards, obtainCollectionCount))
                {
                    lastRewardState = SpecialMissionCollectionGauge.RewardState.Received;
                }
                else if (obtainCollectionCount >= msg.Rewards.max
                    && lastGaugeRatio >= 1.0f
                    && !setCurrRewardSlot)
                {
                    lastRewardState = SpecialMissionCollectionGauge.RewardState.Current;
                    setCurrRewardSlot = true;
                }
            }

            // Complete Reward List
            RewardData completeRewardData = RewardDataRepository.GetRewardData(msg.Key + "_Complete");
            // The final gauge uses the reward looked up by the key plus "_Complete".
            cardCollectionGaugeList[maxIndex].SetData(msg.Key, msg.ChapterIndex, lastGaugeRatio, completeRewardData, lastRewardState, msg.RewardImage);
        }
    }
}
