/*
 * Shows a popup listing mail rewards. Initialize opens it, wires the close actions, deduplicates
 * and sorts the rewards, then runs the SetData coroutine. SetData sizes the frame by reward count,
 * writes the count text and, one frame later, splits the rewards into rows of three for the scroll
 * rect. The sorted list is kept in a field so the UpdateCardLevel handler can rebuild the same
 * rows later. The background and the confirm button both invoke one shared close delegate, and the
 * card point panel is shown only while the CardPoint feature is enabled and a card reward is
 * present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.CardLevelUpModule;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class MailRewardPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        
        [SceneObject("./RewardsContainer")]
        private RectTransform rewardsContainer;

        [SceneObject("./MailNumber")]
        private Text countText;

        [SceneObject("./TitleText")]
        private Text titleText;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./Viewport")]
        private Image viewport;

        [SceneObject("./Button_Confirm")]
        private Button confrimButton;
        
        [SceneObject("./CardPointUI")]
        private CardPointUI cardPointUI;

        /// <summary>
        /// Container sizes chosen in SetData: small for up to 3 rewards, medium for 4 to 6, and
        /// large for 7 or more.
        /// </summary>
        [SerializeField, TitleGroup("Frame Size")]
        private Vector2 small;
        [SerializeField, TitleGroup("Frame Size")]
        private Vector2 medium;
        [SerializeField, TitleGroup("Frame Size")]
        private Vector2 large;

        /// <summary>
        /// Starts as an empty lambda, so invoking it is never a null call; Initialize appends the
        /// real close actions with +=.
        /// </summary>
        private Action closeCallBack = () => { };
        /// <summary>
        /// Holds the last sorted list passed to SetData; it is empty until then, so the handler
        /// would build no rows before the first display.
        /// </summary>
        private List<MailRewardData> rewardDataList = new List<MailRewardData>();

        /// <summary>
        /// Rebuilds the scroll rows from the stored list whenever a card level changes, using the
        /// same grouping as SetData, so the shown slots are refreshed.
        /// </summary>
        [Handler]
        void Handler(UpdateCardLevel msg)
        {
            var rewardScrollDataList = new List<IScrollItemData>();
            var rewardDataQueue = new Queue<MailRewardData>(rewardDataList);
            var rewardScrollDataHolder = new MailRewardScrollData();
            // Groups rewards three per row; when the holder is full it is pushed and replaced
            // without dequeuing, so the next pass adds the waiting item to the new holder.
            while (rewardDataQueue.Count > 0)
            {
                if (rewardScrollDataHolder.RewardDataList.Count < 3)
                {
                    rewardScrollDataHolder.RewardDataList.Add(rewardDataQueue.Dequeue());
                }
                else
                {
                    rewardScrollDataList.Add(rewardScrollDataHolder);
                    rewardScrollDataHolder = new MailRewardScrollData();
                }
            }

            // Pushes the final partial row, so 7 rewards give rows of 3, 3 and 1; an empty list
            // leaves an empty holder, which is not added.
            if (rewardScrollDataHolder.RewardDataList.Count > 0)
            {
                rewardScrollDataList.Add(rewardScrollDataHolder);
            }
            
            scrollRect.Init();
            scrollRect.SetData(rewardScrollDataList,0,0);
        }
        
        protected override void Awake()
        {
            base.Awake();
            // Both lambdas read closeCallBack at click time, so delegates added later in
            // Initialize still run; the sound listener runs after the close listener.
            bgTrigger.AddListener(() => closeCallBack());
            bgTrigger.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject));

            confrimButton.onClick.AddListener(() => closeCallBack());
            confrimButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, confrimButton.gameObject));

            // Initial visibility of the card point panel follows the CardPoint feature flag;
            // SetData may hide it again when no card reward is present.
            var option = FeatureMatrix.Get("CardPoint");
            cardPointUI.SetActive(option == FeatureOption.Enable);

            var notchSupport = GetComponentInParent<NotchSupport>();
            // The panel is shifted by the bottom margin only when a NotchSupport parent exists but
            // is disabled.
            if (notchSupport != null && !notchSupport.enabled)
            {
                var cardPointPos = cardPointUI.transform.localPosition.y; // 已經沒有 Notch 了, 回復原先的位置
                var offset = notchSupport.MarginBottom; // 底部的負值已經減掉 Notch, 於是要再減掉
                var value = cardPointPos + offset;
                cardPointUI.transform.localPosition = cardPointUI.transform.localPosition.OverrideY(value);
            }
            
            // The popup starts hidden until Initialize opens it.
            gameObject.SetActive(false);
        }

        public void Initialize(string rewardKey, List<MailRewardData> rewardDataList, Action callBack)
        {
            Open();

            // Without a caller callback the popup closes with Close; with one it uses QuickClose
            // and then runs the callback.
            if (callBack == null)
            {
                closeCallBack += this.Close;
            }
            else
            {
                closeCallBack += this.QuickClose;
                closeCallBack += callBack;
            }

            // Rewards are deduplicated and then ordered by MailParser before display, and the
            // result is handed to Chore.Execute as a coroutine.
            var distinctRewardDataList = MailParser.Distinct(rewardDataList);
            var sortedRewardDataList = MailParser.Sort(distinctRewardDataList).ToList();
            Chore.Execute(SetData(sortedRewardDataList));
            
            SetTitleText(rewardKey);
        }

        /// <summary>
        /// A null key, or any key not matched below, leaves the title text as it was.
        /// </summary>
        void SetTitleText(string key)
        {
            if (key == null)
            {
                return;
            }

            switch (key)
            {
                case "LEVEL_UP_SUBSCRIPTION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("ShopItemData/Shop/DisplayName/E0E095A8D719");
                    return;

                case "DAILY_SUBSCRIPTION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/37BC4F99");
                    return;
                
                case "SHOP_ITEM_PURCHASED":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/shopPurchased");
                    return;

                case "CUMULATIVE_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Cumulative");
                    return;

                case "COLLECTION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Collection");
                    return;

                case "DAILYMISSION_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/DailyMission");
                    return;
                
                case "GRIND_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Grind");
                    return;
                // The three promotion keys share one translated title.
                case "RANKING_PVP_PROMOTE_REWARD":
                case "LAB_ARENA_PROMOTE_REWARD":
                case "CHALLENGE_PROMOTE_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/Rank/Promotion");
                    return;
                case "EVENT_QUEST_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/EventQuest");
                    return;
                case "EXTRA_EXP_REWARD":
                    FontManager.CheckDefaultFont(titleText).text =
                        LocalizationDataRepository.TranslateText("Text/Mail/Rewards/ExtraExp");
                    return;
            }
        }

        public override Tween GetCloseSequence()
        {
            // Unity's overloaded == reports a destroyed GameObject as null, so no close tween is
            // built for a destroyed popup.
            if (gameObject == null)
            {
                return null;
            }

            var seq = base.GetCloseSequence();
            // The input block is raised when the close tween starts and lowered when it completes,
            // covering the whole animation.
            seq.OnStart(() => new EnableInputBlock().Dispatch());
            seq.OnComplete(() => new DisableInputBlock().Dispatch());

            return seq;
        }

        /// <summary>
        /// Coroutine that applies sizing and count text at once, then after one frame fills the
        /// scroll rect and updates the card point panel.
        /// </summary>
        IEnumerator SetData(List<MailRewardData> rewardDataList)
        {
            // 存下來給後面邏輯判斷是否要開 re-layout
            this.rewardDataList = rewardDataList;

            // Raycasts on the viewport are enabled only for the large frame, that is, more than 6
            // rewards; for example, 6 rewards get the medium frame with raycasts off.
            if (rewardDataList.Count > 6)
            {
                rewardsContainer.sizeDelta = large;
                viewport.raycastTarget = true;
            }
            else if (rewardDataList.Count > 3)
            {
                rewardsContainer.sizeDelta = medium;
                viewport.raycastTarget = false;
            }
            else
            {
                rewardsContainer.sizeDelta = small;
                viewport.raycastTarget = false;
            }

            // The count is formatted into the translated Text/Count string as argument {0}.
            countText.CheckDefaultFont().text =
                string.Format(LocalizationDataRepository.TranslateText("Text/Count"), rewardDataList.Count);

            // Waits one frame before building rows, after the container has its new size.
            yield return null;
            
            // Uses the same three-per-row grouping as the UpdateCardLevel handler.
            var rewardScrollDataList = new List<IScrollItemData>();
            var rewardDataQueue = new Queue<MailRewardData>(rewardDataList);
            var rewardScrollDataHolder = new MailRewardScrollData();
            while (rewardDataQueue.Count > 0)
            {
                if (rewardScrollDataHolder.RewardDataList.Count < 3)
                {
                    rewardScrollDataHolder.RewardDataList.Add(rewardDataQueue.Dequeue());
                }
                else
                {
                    rewardScrollDataList.Add(rewardScrollDataHolder);
                    rewardScrollDataHolder = new MailRewardScrollData();
                }
            }

            if (rewardScrollDataHolder.RewardDataList.Count > 0)
            {
                rewardScrollDataList.Add(rewardScrollDataHolder);
            }
            
            scrollRect.Init();
            scrollRect.SetData(rewardScrollDataList,0,0);
            
            // When the feature is enabled, the panel is shown only if some reward has ProductType
            // "Card"; when it is not, the panel stays as Awake left it.
            var option = FeatureMatrix.Get("CardPoint");
            if (option == FeatureOption.Enable)
            {
                cardPointUI.SetActive(rewardDataList.Exists(data => data.ProductType == "Card"));
            }

        }
    }

    /// <summary>
    /// One scroll row of up to three rewards, filled by the grouping loops above.
    /// </summary>
    public class MailRewardScrollData : IScrollItemData
    {
        public List<MailRewardData> RewardDataList = new List<MailRewardData>(3);
    }
}
