/*
 * Fills a season-result popup with the player's name, rank, tier, score, win count and leader
 * card. It then sizes the rewards frame by the number of rewards, instantiates one reward slot per
 * entry and opens the popup. The confirm button is wired once in Awake; it closes the popup and
 * dispatches a RefreshUnlock event. PopupData carries the values that Init reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using static ZenviRen.UI.Battle.BattleModule;
using EvtaRel;
using IxmeZa;
using Sirenix.OdinInspector;


namespace ZenviRen.UI.Modal
{
    public partial class ChallengeRewardsPopup : BasePopup
    {
        [SceneObject("./Frame/CharacterMask/CARD_Leader")]
        private CardViewLeaderLayout leaderLayout;
        [SceneObject("./Frame/InfoGroup/Text_Rank/Icon_Rank")]
        private StateSelector.StateSelector_V3 tierIcon;
        [SceneObject("./Frame/InfoGroup/Text_Rank/Text_RankTitle")]
        private Text tierText;
        [SceneObject("./Frame/InfoGroup/Text_Rank")]
        private Text rankText;
        [SceneObject("./Frame/InfoGroup/Text_CharacterName")]
        private Text userNameText;

        [SceneObject("./Frame/InfoGroup/Text_ResetScoreTitle")]
        private Text resetScoreTitleText;
        [SceneObject("./Frame/InfoGroup/Text_ResetScore")]
        private Text resetScoreText;

        [SceneObject("./Frame/WindowFrame_Rewards")]
        private RectTransform rewardsFrame;
        [SceneObject("./Frame/ScrollRect")]
        private ScrollRect scrollRect;

        [SceneObject("./Frame/Button_GetRewardsItem")]
        private Button confirmButton;

        [SerializeField, TitleGroup("Frame Size")]
        private Vector2 small;
        [SerializeField, TitleGroup("Frame Size")]
        private Vector2 medium;
        [SerializeField, TitleGroup("Frame Size")]
        private Vector2 large;

        public void Init(PopupData data, List<MailRewardData> rewards)
        {
            // The title is formatted with the previous season number (Season 5 shows 4), while the
            // next-season label below uses Season itself.
            titleText.SetStringFormatArgs(data.Season - 1);
            titleText.ApplyTranslate();
            userNameText.CheckDefaultFont().text = data.UserName;
            rankText.CheckDefaultFont().text = data.Rank.ToString();
            tierText.CheckDefaultFont().text = data.Tier;
            tierIcon.Set(data.Tier);
            scoreText.SetStringFormatArgs(data.Score);
            scoreText.ApplyTranslate();
            outcomeText.SetStringFormatArgs(data.Win);
            outcomeText.ApplyTranslate();

            resetScoreTitleText.SetTextTranslator("Text/ArenaRewardsUI/NextSeasonScore", data.Season);
            resetScoreText.SetTextTranslator("Text/RankerListItem/Score", data.ResetScore);

            // The leader card is looked up by the Leader string through CardDataRepository.
            leaderLayout.Set(CardDataRepository.GetCardData(data.Leader));

            // Frame size follows the count: 0–4 rewards get small, 5–8 get medium and 9 or more
            // get large. Only the large frame enables scrolling.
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
                // Each slot is loaded from the bundle prefab and appended under the scroll content
                // in list order; a null rewards list would already have thrown at the Count check
                // above.
                var slot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), scrollRect.content);
                ProductType productType;
                // A product name that is a MoneyType value is treated as money whatever the
                // ProductType string says; otherwise the ProductType string is parsed into the
                // enum.
                if (EnumImpl<MoneyType>.HasValue(reward.ProductName))
                    productType = ProductType.Money;
                else
                    productType = reward.ProductType.Parse<ProductType>();

                // The reward's name and count pass through unchanged; only the type is resolved
                // above.
                ProductData productData = new ProductData(productType, reward.ProductName, reward.Count);
                slot.SetData(productData);
            }
            Open();
        }

        protected override void Awake()
        {
            base.Awake();
            // The listener is added in Awake rather than in Init, so calling Init again adds no
            // extra close handlers.
            confirmButton.onClick.AddListener(() =>
            {
                Close();
                // The event is dispatched after Close has been called.
                new RefreshUnlock().Dispatch();
            });
        }

        /// <summary>
        /// Holds the values the caller fills in and passes to Init.
        /// </summary>
        public class PopupData
        {
            public string UserName;

            public string Leader;

            public string Tier;

            public int Season;
            public int Rank;
            public int Score;

            public int Win;
            public int Lose;
            public int Concede;
            public int ResetScore;
        }
    }
}
