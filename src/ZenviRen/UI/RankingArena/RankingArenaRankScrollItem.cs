/*
 * Shows one ranker row in the top-100 list and opens that ranker's deck when the row is clicked.
 * SetData copies the ArenaScrollData into the texts, the tier icon and the leader card. It also
 * keeps the row data for the click handler and exposes Rank for the paging check in
 * RankingArenaInfoUI.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.Sound;

namespace ZenviRen.UI.RankingArena
{
	public partial class RankingArenaRankScrollItem : ScrollItem
    {
        [SceneObject("./")]
        Button button;
        [SceneObject("./")]
        StateSelector.StateSelector_V3 selector;

        [SceneObject("./Text_RankNumber")]
        Text rankText;
        /// <summary>
        /// RankingArenaInfoUI reads this from the last row in the list to decide where the next
        /// page starts.
        /// </summary>
        public int Rank { get; private set; }

        [SceneObject("./TierIcon")]
        StateSelector.StateSelector_V3 tierSelector;

        [SceneObject("./CARD_Leader")]
        CardView cardLeader;

        [SceneObject("./Text_UserName")]
        Text userNameText;

        [SceneObject("./Text_GuildName")]
        Text guildNameText;

        [SceneObject("./Text_GuildLevel")]
        Text guildLevelText;

        ArenaScrollData data = null;

        protected override void Awake ()
        {
            base.Awake();

            // The click uses the data from the latest SetData call.
            button.onClick.AddListener(delegate {
                OpenDeckDetailViewPopup();
            });
        }

        public override void SetData (IScrollItemData scrollData)
        {
            data = scrollData as ArenaScrollData;

            // The player's own row gets its own visual state, and its button is disabled so it
            // cannot open its own deck.
            selector.Set(data.IsMyRank ? "MyRankingItem" : "Default");
            button.interactable = !data.IsMyRank;
            tierSelector.Set(data.Icon);

            Rank = data.Rank;

            rankText.CheckDefaultFont().text = data.Rank.ToString();
            userNameText.CheckDefaultFont().text = data.UserName;
            guildNameText.CheckDefaultFont().text = data.GuildName;
            // A guild level of 12 shows as "LV. 12". No guild level leaves the text empty.
            guildLevelText.CheckDefaultFont().text = data.GuildLevel != null ? string.Format("LV. {0}", data.GuildLevel.Value) : string.Empty;

            scoreText.SetStringFormatArgs(new object[] { data.Score });
            scoreText.ApplyTranslate();

            // The leader card is set only when the card id is found in the card table.
            var cardData = Data.DB.CardDataRepository.GetCardData(data.DeckInfo.LeaderCard);
            if (cardData != null)
            {
                cardLeader.Set(cardData, 1, 0);
            }
        }

        /// <summary>
        /// Opens the opponent deck popup with the stored ranker's name, level, deck type and deck,
        /// then plays the click sound on the button.
        /// </summary>
        void OpenDeckDetailViewPopup()
        {
            new Modal.ModalModule.OpenOpponentDeckDetailViewPopup()
            {
                UserName = data.UserName,
                UserLevel = data.UserLevel,
                DeckType = data.DeckType,
                DeckInfo = data.DeckInfo
            }.Dispatch();
            SoundModule.PlayUISound(UISound.Click, button.gameObject);
        }
    }
}
