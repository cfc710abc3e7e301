/*
 * A single row of the ranker list. SetData copies one ItemData into the row's tier, name, rank,
 * score and leader-card views, and keeps that data. Tapping the row then opens the opponent deck
 * popup with the stored name, level and deck. The player's own row gets a distinct visual state
 * and cannot be tapped.
 */
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using UnityEngine.UI;
using EvtaRel;
using UnityEngine;
using ZenviRen.UI.StateSelector;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using ZenviRen.Sound;

namespace ZenviRen.UI.ArenaPreparation
{
    public class RankerListItem : ScrollItem
    {
        /// <summary>
        /// Row payload built elsewhere and passed in through the list's SetList message.
        /// </summary>
        public class ItemData : IScrollItemData
        {
            public int Rank;
            public string TierDisplayName;
            public string TierIcon;
            public string Name;
            public int Level;
            public int Win;
            public int Lose;
            public int Score;
            public EvtaRel.DeckInfo DeckInfo;
            public bool IsMyData;
        }
        [SceneObject("./")] private Button button;
        [SceneObject("./")] private StateSelector_V3 selector;
        [SceneObject("./TierIcon")] private StateSelector_V3 tierIconSelector;
        [SceneObject("./Text_Tier")] private Text tierText;
        [SceneObject("./Text_RankNumber")] private Text rankText;
        [SceneObject("./Text_UserName")] private Text userNameText;
        [SceneObject("./Text_Score")] private Text scoreText;
        [SceneObject("./CharacterMask/CARD_Leader")] private CardViewLeaderLayout cardView;
        
        /// <summary>
        /// Held from the last SetData so the click handler can read the name, level and deck of the
        /// row currently shown.
        /// </summary>
        private ItemData data;

        protected override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(OnClickButton);
        }

        private void OnClickButton()
        {
            new ModalModule.OpenOpponentDeckDetailViewPopup()
            {
                UserName = data.Name,
                UserLevel = data.Level,
                DeckInfo = data.DeckInfo,
            }.Dispatch();
            SoundModule.PlayUISound(UISound.Click, button.gameObject);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            data = scrollData as ItemData;
            tierIconSelector.Set(data.TierIcon);
            tierText.CheckDefaultFont().text = data.TierDisplayName;
            userNameText.CheckDefaultFont().text = data.Name;
            rankText.CheckDefaultFont().text = data.Rank.ToString();
            // One translated string receives both the win count and the score as format arguments.
            scoreText.SetTextTranslator("Text/RankerListItem/WinScore", data.Win, data.Score);
            // The own row uses the "MyRankListItem" state and disables its button, so the deck
            // popup never opens for the player's own deck.
            selector.Set(!data.IsMyData ? "Enable" : "MyRankListItem");
            button.interactable = !data.IsMyData;

            // The leader card view is updated only when the deck has a leader card.
            if (data.DeckInfo.LeaderCard != null)
                cardView.Set(CardDataRepository.GetCardData(data.DeckInfo.LeaderCard), 1);
        }
    }
}
