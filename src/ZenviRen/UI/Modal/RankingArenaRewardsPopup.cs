/*
 * Fills and opens a popup that shows a player's arena season result: the title, name, rank, tier
 * icon and name, score, leader card and reward slots. Init takes the result as a PopupData plus
 * the mail rewards. It sizes the rewards frame by the reward count, creates one slot per reward
 * under the scroll content, and then opens the popup. The confirm button closes the popup and
 * dispatches a RefreshUnlock message.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using static ZenviRen.UI.Battle.BattleModule;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI.Modal
{
    public partial class RankingArenaRewardsPopup : BasePopup
    {
        [SceneObject("./Frame/Text_Title")] private Text titleText;
        [SceneObject("./Frame/CharacterMask/CARD_Leader")] private CardViewLeaderLayout leaderLayout = null;
        [SceneObject("./Frame/InfoGroup/Text_Rank")] private Text rankText = null;
        [SceneObject("./TierIcon_SmallNew_V3")] private StateSelector_V3 tierSelector = null;
        [SceneObject("./Text_TierName")] private Text tierNameText = null;
        [SceneObject("./Frame/InfoGroup/Text_CharacterName")] private Text userNameText = null;
        [SceneObject("./Frame/InfoGroup/Text_ResetScoreTitle")] private Text resetScoreTitleText = null;
        [SceneObject("./Frame/InfoGroup/Text_ResetScore")] private Text resetScoreText = null;

        [SceneObject("./WindowFrame_Rewards")]
        private RectTransform rewardsFrame = null;

        [SceneObject("./ScrollRect")] private ScrollRect scrollRect = null;
        [SceneObject("./Frame/Button_GetRewardsItem")] private Button confirmButton;

        [Sirenix.OdinInspector.TitleGroup("Frame Size")] 
        [SerializeField] Vector2 small;
        [Sirenix.OdinInspector.TitleGroup("Frame Size")] 
        [SerializeField] Vector2 medium;
        [Sirenix.OdinInspector.TitleGroup("Frame Size")] 
        [SerializeField] Vector2 large;

        /// <summary>
        /// Result values passed to Init. TierData supplies the tier icon, the display name and the
        /// score shown for the next season's reset.
        /// </summary>
        public class PopupData
        {
            public EvtaRel.Duel.DuelType DuelType;
            public int Season;
            public string UserName;
            public string Leader;
            public CompetitiveArenaData TierData;
            public int Rank;
            public int Score;
        }

        protected override void Awake()
        {
            base.Awake();
            confirmButton.onClick.AddListener(() =>
            {
                Close();
                // RefreshUnlock is sent after Close on every confirm press.
                new RefreshUnlock().Dispatch();
            });
        }

        public void Init(PopupData data, List<MailRewardData> rewards)
        {
            // For RankingPVP the title is formatted with the previous season number, so Season 5
            // shows 4. Every other duel type uses a fixed title.
            if (data.DuelType == EvtaRel.Duel.DuelType.RankingPVP)
            {
                titleText.SetTextTranslator("Text/CompetitiveArenaRewardsPopup/Title", (data.Season-1));
            }
            else
            {
                titleText.SetTextTranslator("Text/_workbench_ys37003_3/Canvas/RankingArenaRewardsPopup/Frame/Text_Title/5C8744FD");
            }
           
            userNameText.CheckDefaultFont().text = data.UserName;
            rankText.CheckDefaultFont().text = data.Rank.ToString();

            var tierData = data.TierData;
            tierSelector.Set(tierData.Icon);
            tierNameText.text = tierData.DisplayName;
            scoreText.SetStringFormatArgs(data.Score);
            scoreText.ApplyTranslate();

            // Both reset-score texts are shown only for RankingPVP, but their text is still set
            // for every duel type.
            resetScoreTitleText.SetActive(data.DuelType == EvtaRel.Duel.DuelType.RankingPVP);
            resetScoreText.SetActive(data.DuelType == EvtaRel.Duel.DuelType.RankingPVP);
            resetScoreTitleText.SetTextTranslator("Text/ArenaRewardsUI/NextSeasonScore", data.Season);
            resetScoreText.SetTextTranslator("Text/RankerListItem/Score", tierData.SeasonResetScore);

            leaderLayout.Set(CardDataRepository.GetCardData(data.Leader), 1, 0);

            // Frame size depends on the reward count. Up to 4 rewards use small, 5 to 8 use
            // medium, and 9 or more use large with scrolling on. For example, 6 rewards give the
            // medium frame with the scroll rect disabled. An empty list falls into the small case.
            if (rewards.Count <= 4)
            {
                rewardsFrame.sizeDelta = small;
                scrollRect.enabled = false;
            }
            else if (rewards.Count <= 8)
            {
                rewardsFrame.sizeDelta = medium;
                scrollRect.enabled = false;
            }
            else
            {
                rewardsFrame.sizeDelta = large;
                scrollRect.enabled = true;
            }
            
            foreach (var reward in rewards)
            {
                var slot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2),
                    scrollRect.content);
                ProductType productType;
                // A reward whose ProductName is a MoneyType value counts as Money, whatever its
                // ProductType string says. Otherwise the ProductType string is parsed into the
                // enum.
                if (EvtaRel.EnumImpl<EvtaRel.MoneyType>.HasValue(reward.ProductName)) {
                    productType = ProductType.Money;
                } else {
                    productType = EnumEx.Parse<ProductType>(reward.ProductType, false);
                }

                var product = new ProductData(productType, reward.ProductName, reward.Count);
                slot.SetData(product);
            }

            // Open runs only after every slot is created, so the popup appears already filled.
            Open();
        }
    }
}
