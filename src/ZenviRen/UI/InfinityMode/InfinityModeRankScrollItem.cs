/*
 * Draws one row of the infinity-mode ranking list and lets the player open another ranker's deck.
 * SetData copies rank, user, guild and best-floor data into the row's texts. It shows the leader
 * card when a deck is attached and switches the look between ordinary rows and the player's own
 * row. A click dispatches a popup message built from the same stored data, so SetData must run
 * before the button is used.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeRankScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;
        [SceneObject("./")]
        private Button button;
        [SceneObject("./Text_RankNumber")]
        private Text rankText;
        [SceneObject("./Text_UserName")]
        private Text userNameText;
        [SceneObject("./Text_GuildName")]
        private Text guildNameText;
        [SceneObject("./Text_GuildLevel")]
        private Text guildLevelText;
        [SceneObject("./CARD_Leader")]
        private CardView cardLeader;
        
        /// <summary>
        /// Row data kept from the last SetData call; PopupDeckDetailView reads it when the row is
        /// clicked.
        /// </summary>
        private InfinityModeRankingScrollData data;
        
        public int Rank { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(PopupDeckDetailView);
        }
        
        public override void SetData(IScrollItemData scrollData)
        {
            // The as cast yields null for any other item type, and the next line would then throw
            // a NullReferenceException.
            data = scrollData as InfinityModeRankingScrollData;
            // Clicks are blocked on the player's own row and on rows without a deck, because the
            // popup needs DeckInfo.
            button.interactable = !data.IsMyRank && data.DeckInfo != null;
            selector.Set(!data.IsMyRank ? "Default" : "MyRankingItem");

            Rank = data.Rank;
            rankText.CheckDefaultFont().text = data.Rank.ToString();
            userNameText.CheckDefaultFont().text = data.UserName;
            
            InfinityStageData stageData = InfinityModeDataRepository.GetStageData(data.FloorIndex);
            // FloorIndex is turned into the stage's display Number before formatting, so the score
            // shows the floor number together with the total turn count.
            scoreText.SetStringFormatArgs(stageData.Number, data.TotalTurn);
            scoreText.ApplyTranslate();
            
            guildNameText.CheckDefaultFont().text = data.GuildName;
            // A guild level of 7 shows as "LV. 7"; a missing level leaves the text empty.
            guildLevelText.CheckDefaultFont().text = data.GuildLevel != null ? $"LV. {data.GuildLevel.Value}" : string.Empty;

            if (data.DeckInfo != null)
            {
                var leaderCardData = CardDataRepository.GetCardData(data.DeckInfo.LeaderCard);
                if (leaderCardData != null)
                {
                    cardLeader.Set(leaderCardData, 1);    
                }
            }
        }

        private void PopupDeckDetailView()
        {
            OpenOpponentDeckDetailViewPopup msg = new OpenOpponentDeckDetailViewPopup()
            {
                UserName = data.UserName,
                UserLevel = data.UserLevel,
                DeckInfo = data.DeckInfo
            };
            msg.Dispatch();
            
            SoundModule.PlayUISound(UISound.Click, button.gameObject);
        }
    }
}
