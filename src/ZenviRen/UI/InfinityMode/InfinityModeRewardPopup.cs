/*
 * Shows the result popup after an infinity-mode stage clear: the rewards just earned and a preview
 * of the next stage's rewards. Initialize stores the close callback and fills the stage labels. It
 * creates one slot per earned reward, builds preview items for the next stage, and dispatches a
 * level-up message when the query reports one. Only then does it open the popup, which both the
 * background and the confirm button close with a confirm sound.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.StoryHistoryModule;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeRewardPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./Product")]
        private Transform currentRewardGroup;
        [SceneObject("./NextWaveGroup/RewardsItemGroup")]
        private Transform nextRewardGroup;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
                Close();
            });
            
            confirmButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Confirm, confirmButton);
                Close();
            });
        }
        
        public void Initialize(int stageId, List<ProductData> rewardList, Action callback)
        {
            this.OnClose = callback;
            InfinityStageData data = InfinityModeDataRepository.GetStageData(stageId);

            stageText.SetStringFormatArgs(data.Number);
            stageText.ApplyTranslate();
            // Labels use display numbers: a stage whose Number is 4 shows 4 here and 5 as the next
            // stage.
            nextStageText.SetStringFormatArgs(data.Number + 1);
            nextStageText.ApplyTranslate();

            foreach (var reward in rewardList)
            {
                // Each call adds new slots under the group without removing earlier ones.
                var rewardSlot = GameObject.Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2),
                    currentRewardGroup);
                rewardSlot.SetData(reward);
            }

            // The next stage is taken as stageId + 1, and Leader products are then removed from
            // the preview list.
            List<ProductData> nextRewardList = GetNextRewards(stageId + 1);
            nextRewardList.RemoveAll(product => product.Type == ProductType.Leader);
            
            foreach (var reward in nextRewardList)
            {
                var go = GameObject.Instantiate(nextRewardItem, nextRewardGroup);
                
                // Instantiate copies the template's active state, so each clone is activated
                // explicitly.
                go.SetActive(true);
                go.FindChildByName<RewardIcon>("RewardIcon").SetData(reward);
                go.FindChildByName<Text>("Text").text = reward.Count.ToString();
            }

            // The level-up message goes out before Open, while this popup is still being set up.
            if (new IsLevelUp().Query())
                new LevelUpPopupMessage().Dispatch();
            
            Open();
        }
        
        /// <summary>
        /// Picks the first-clear reward of the given stage unless the lifetime best on normal
        /// difficulty already reaches it. For example, with a LastID of 12, stage 12 gives its
        /// repeat reward and stage 13 gives its first-clear reward.
        /// </summary>
        private List<ProductData> GetNextRewards(int nextStageID)
        {
            var endlessLifetimeDungeon = InfinityModeDataRepository.GetStageData(nextStageID);
            var rewardID = endlessLifetimeDungeon.FirstWinReward;

            //다음 스테이지를 클리어 했는지
            var query = new GetLifetimeMaxFinishedQuery(DuelType.Infinity, StageDifficulty.Normal);
            if(query.Query() && query.LastID >= nextStageID)
            {
                //플레이어가 해당 스테이지를 클리어 했으면 Repeat 리워드
                rewardID = endlessLifetimeDungeon.RepeatWinReward;
            }
            
            // An empty reward id gives an empty list instead of a repository lookup.
            var reward = rewardID.IsNullOrEmpty() ? new RewardData() : RewardDataRepository.GetRewardData(rewardID);
            return reward.ToAvailableList();
        }
    }
}
