/*
 * Shows a summary popup of all the rewards gathered over a run. Initialize merges the reward list
 * by product type and name. It puts the merged cards in the card group, sorted by rarity, and all
 * other products in the point group. It then opens the popup, and the background and the confirm
 * button both close it.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeTotalRewardPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./PointGroup")]
        private Transform pointGroup;
        [SceneObject("./CardGroup")]
        private Transform cardGroup;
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
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
                Close();
            });
        }

        public void Initialize(int stageId, List<ProductData> rewardList)
        {
            var infinityModeStageData = InfinityModeDataRepository.GetStageData(stageId);
            // The label shows the number before this stage's, so a stage whose Number is 8 prints
            // 7.
            stageText.SetStringFormatArgs(infinityModeStageData.Number - 1);
            stageText.ApplyTranslate();

            // Keys pair type with name so that equal products add up: (Card, A, 1) and (Card, A,
            // 2) become one entry with count 3.
            var mergeRewardList = new Dictionary<KeyValuePair<ProductType, string>, int>();
            foreach (var reward in rewardList)
            {
                var rewardKey = new KeyValuePair<ProductType, string>(reward.Type, reward.Name);
                if (mergeRewardList.ContainsKey(rewardKey) == false)
                {
                    mergeRewardList.Add(rewardKey, 0);
                }

                mergeRewardList[rewardKey] += reward.Count;
            }
            
            var cardLIst = mergeRewardList.Keys.Where(x => x.Key == ProductType.Card).ToList();
            // Comparing rarityB to rarityA sorts by descending rarity, so the rarest cards come
            // first.
            cardLIst.Sort((a, b) =>
            {
                var rarityA = CardDataRepository.GetCardData(a.Value).rarity;
                var rarityB = CardDataRepository.GetCardData(b.Value).rarity;
                return rarityB.CompareTo(rarityA);
            });

            foreach (var key in cardLIst)
            {
                CreateRewardSlot(new ProductData(key.Key, key.Value, mergeRewardList[key]), cardGroup);
            }

            // Non-card products are placed without sorting.
            foreach (var key in mergeRewardList.Keys.Where(x => x.Key != ProductType.Card))
            {
                CreateRewardSlot(new ProductData(key.Key, key.Value, mergeRewardList[key]), pointGroup);
            }

            Open();
        }

        /// <summary>
        /// Creates a RewardSlot_V2 from the bundled prefab under parent and fills it; slots from
        /// earlier calls are never cleared.
        /// </summary>
        private void CreateRewardSlot(ProductData productData, Transform parent)
        {
            var rewardSlot = GameObject.Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2),
                parent);
            rewardSlot.SetData(productData);
        }
    }
}
